/*
 * Loads item names, descriptions and prices from an XML resource at startup and answers lookups by
 * item id, returning placeholder text or zero for unknown ids. The loader is created in Start, so
 * lookups rely on Start having run. A language-change subscription is added in Start and removed
 * in OnDestroy.
 */
using System;
using UnityEngine;
using XMLDataLoaderRelated;

namespace InventoryRelated
{
    public class ItemXMLDataManager : MonoBehaviour
    {
        /// ==================================== ///
        /// Singleton Setup
        /// ==================================== ///
        public static ItemXMLDataManager Instance { get; private set; }


        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this) {
                Destroy(gameObject);
            }
        }


        /// ======================================== ///
        /// Private variables
        /// ======================================== ///
        private ItemXMLDataLoader myItemXmlLoader;
        /// <summary>
        /// Stays -1 until the load runs; any negative value after loading is logged as an error.
        /// </summary>
        private int loadState = -1;


        /// ======================================== ///
        /// Initialize upon start
        /// ======================================== ///
        void Start()
        {
            myItemXmlLoader = new ItemXMLDataLoader();
            string xml_file_name = "ItemData_CN";
            if (xml_file_name != null)  {
                loadState = myItemXmlLoader.LoadItemXMLData(xml_file_name);
            }
            else {
                UnityEngine.Debug.LogError("xml file name string is NULL in " + this.name);
            }

            // check
            if (loadState < 0) {
                UnityEngine.Debug.LogError("error state (" + loadState + ") in Dlg-xml-data-manager: cannot find xml file (" + xml_file_name + ")");
            }

            // attach to the language change
            if (LocalizationManager.Instance != null) {
                // Subscribes only when the localization singleton exists at Start; OnDestroy
                // checks the same way before unsubscribing.
                LocalizationManager.Instance.onLanguageChangeHandler += OnLanguageChangeReloadItemXml;
            }
        }


        void OnDestroy()
        {
            if (LocalizationManager.Instance != null) {
                LocalizationManager.Instance.onLanguageChangeHandler -= OnLanguageChangeReloadItemXml;
            }
        }
        

        /// <summary>
        /// On a language change this handler only logs; the loaded data stays as it is.
        /// </summary>
        void OnLanguageChangeReloadItemXml(object sender, EventArgs e)
        {
            UnityEngine.Debug.Log("Language changed detected. re-loading xml");
        }
   

        /// ========================================= ///
        /// public functions
        /// ========================================= ///
        public string GetItemDescriptionById(int item_id)
        {
            // Each getter does its own lookup, and an unknown id yields the same placeholder
            // string for both name and description.
            SingleItemXML item_xml = myItemXmlLoader.GetItemXmlDataByID(item_id);
            if (item_xml == null) {
                return "error_canot_find_item";
            }
            return item_xml.ItemDescription;
        }

        
        public string GetItemNameById(int item_id)
        {
            SingleItemXML item_xml = myItemXmlLoader.GetItemXmlDataByID(item_id);
            if (item_xml == null) {
                return "error_canot_find_item";
            }
            return item_xml.ItemName;
        }


        public int GetItemPriceById(int item_id)
        {
            // Returns 0 for an unknown id.
            SingleItemXML item_xml = myItemXmlLoader.GetItemXmlDataByID(item_id);
            if (item_xml == null) {
                return 0;
            }
            return item_xml.ItemPrice;
        }
    }
}
