/*
 * Singleton that on Awake loads every DirectorData asset under Resources/Dlg/DirectorData into a
 * list and serves lookups by director id.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DlgRelated
{
    /// <summary>
    /// A managment system that stores dlgs in cache.
    /// </summary>
    public class DlgDataPoolManager : MonoBehaviour
    {
        public List<DirectorData> DirectorDataPool;

        public static DlgDataPoolManager Instance { get; private set; }

        private void Awake()
        {
            // Any later instance destroys its GameObject, and the first one stays as Instance.
            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
            }

            LoadAllDirectorData();
        }

        private void LoadAllDirectorData()
        {
            // Resources.LoadAll returns Object, so each element is cast before it is added.
            Object[] loadedObjToArray = Resources.LoadAll("Dlg/DirectorData", typeof(DirectorData));
            DirectorDataPool = new List<DirectorData>();
            for (int i = 0; i < loadedObjToArray.Length; i++)
            {
                DirectorDataPool.Add((DirectorData)loadedObjToArray[i]);
            }
            Debug.Log("Loaded: " + DirectorDataPool.Count + " directors from direcotr-pool.");
        }

        public DirectorData GetDirectorDataByID(int director_id)
        {
            // A linear search returns the first match. An unknown id logs an error and returns
            // null, so callers must handle null.
            DirectorData dd = DirectorDataPool.Find(x => x.DirectorId == director_id);
            if (dd == null)
            {
                Debug.LogError("Item-id:" + director_id + " does not exist.");
            }

            return dd;
        }
    }
}
