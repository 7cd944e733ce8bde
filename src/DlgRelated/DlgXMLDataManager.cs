/*
 * Loads the dialogue XML in Start into a DlgXMLDataLoader and answers lookups of a director's
 * conversation by id. The first instance becomes Instance, and later copies destroy their
 * GameObject. DirectorAssistant calls LoadDlgOfTheSpecifiedDirector, so Start must have created
 * the loader first; before that, the loader field is unset.
 */
using UnityEngine;
using XMLDataLoaderRelated;

namespace DlgRelated
{
    public class DlgXMLDataManager : MonoBehaviour
    {
        // loader
        private DlgXMLDataLoader dlgXMLDataLoader;

        // instance
        public static DlgXMLDataManager Instance { get; private set; }

        // load error tracker
        int loadState = -1;
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
            }
        }
        /// <summary>
        /// The loader's result is kept in loadState, and a negative value is logged as a missing
        /// file. The language-change subscription made here is removed in OnDestroy.
        /// </summary>
        private void Start()
        {
            // create loader obj
            dlgXMLDataLoader = new DlgXMLDataLoader(); // For DlgEvent.xml

            // determine which xml to load!
            string fileName = "DialogData_CN"; 

            // load xml data upon the specified name of the file
            if (fileName != null)
            { loadState = dlgXMLDataLoader.LoadDialogIntoDlgEventList(fileName); }
            else { Debug.LogError("xml file name string is NULL in " + name); }

            // error tracker
            if (loadState < 0)
            { Debug.LogError("error state (" + loadState.ToString() + ") in Dlg-xml-data-manager: cannot find xml file (" + fileName + ")"); }

            // language related
            if (LocalizationManager.Instance != null)
            { LocalizationManager.Instance.onLanguageChangeHandler += OnLanguageChangeReloadDlgXml; }
        }

        private void OnDestroy()
        {
            if (LocalizationManager.Instance != null)
            { LocalizationManager.Instance.onLanguageChangeHandler -= OnLanguageChangeReloadDlgXml; }
        }

        #region LanguageChangeRelated
        /// <summary>
        /// Logs the detected change and leaves the loaded data as it is.
        /// </summary>
        private void OnLanguageChangeReloadDlgXml(object sender, System.EventArgs e)
        {
            Debug.Log("Language changed detected. re-loading xml");
        }
        #endregion


        /// <summary>
        /// Returns the first loaded DlgEvent whose eventID equals the director id, or null when
        /// none matches; DirectorAssistant logs that case.
        /// </summary>
        public XMLDataLoaderRelated.DlgEvent LoadDlgOfTheSpecifiedDirector(int director_id)
        {
            return dlgXMLDataLoader.dlgEventList.Find(x => x.eventID == director_id);
        }
    }
}
