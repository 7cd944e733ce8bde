/*
 * Loads item definitions from an XML text asset under Resources/XMLdata into a dictionary keyed by
 * item id and serves lookups from it. Each element child of the ItemList root gives ItemName,
 * ItemID, ItemPrice and a description from the text of its first child node. A bad id becomes -1
 * and a bad price 0, and both are logged. For a repeated id only the first item is kept.
 * GetItemXmlDataByID works only after LoadItemXMLData has run.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace XMLDataLoaderRelated
{
    public class ItemXMLDataLoader
    {
        /// <summary>
        /// Null until the first load, then replaced at the start of every load.
        /// </summary>
        private Dictionary<int, SingleItemXML> myItemXMLSet;

        /// <summary>
        /// Returns null and logs an error both when nothing has been loaded and when the id is
        /// absent, because TryGetValue leaves a reference-type out value null.
        /// </summary>
        public SingleItemXML GetItemXmlDataByID(int item_id)
        {
            if(myItemXMLSet==null)
            {
                Debug.LogError("item-set not loaded.");
                return (null);
            }

            SingleItemXML retVal;

            if(!myItemXMLSet.TryGetValue(item_id, out retVal))
            {
                Debug.LogError("attempting to find item(" + item_id + ") but issue occured");
            }

            return (retVal);
        }

        /// <summary>
        /// Returns -1 when the asset is missing, -2 when the XML is malformed and -4 when there is
        /// no ItemList root; otherwise it returns the number of distinct ids stored.
        /// </summary>
        public int LoadItemXMLData(String filename)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            // The dictionary is replaced before the asset checks, so after a failed load it is
            // empty and lookups log "issue occured" instead of "not loaded".
            myItemXMLSet = new Dictionary<int, SingleItemXML>();

            TextAsset rawXML_asset = Resources.Load("XMLdata/" + filename, typeof(TextAsset)) as TextAsset;
            if (rawXML_asset == null)
            {
                return (-1);
            }

            try
            {
                xmlDoc.LoadXml(rawXML_asset.text);
            }
            catch (XmlException e)
            {
                return (-2);
            }

            if (xmlDoc == null) return (-3);
            if (xmlDoc.SelectSingleNode("ItemList") == null) return (-4);

            XmlNodeList xmlnode_items = xmlDoc.SelectSingleNode("ItemList").ChildNodes;
            // our convension: don't saying "None" or "Not assigned" Item at all in XML!
            // you can do this on your own on the game side of things

            foreach (XmlNode xNode_item in xmlnode_items)
            {

                SingleItemXML newItemXML = new SingleItemXML();

                if (!(xNode_item is XmlElement xmlElem_item)) continue;

                newItemXML.ItemName = xmlElem_item.GetAttribute("ItemName");

                String readStr = xmlElem_item.GetAttribute("ItemID");
                if (readStr != String.Empty)
                {
                    int tryInt;
                    // On failure TryParse sets tryInt to 0, which is the value the log below
                    // shows.
                    if (Int32.TryParse(readStr, out tryInt))
                    {
                        newItemXML.ItemID = tryInt;
                    }
                    else
                    {
                        Debug.LogError("Error: an exception captured in converting item-ID: " + readStr+". recognized as:"+tryInt);
                        newItemXML.ItemID = (-1);
                    }
                }
                else
                {
                    Debug.LogError("no ID, item name: " + newItemXML.ItemName);
                    // All items with no valid id share the key -1, so only the first of them is
                    // stored.
                    newItemXML.ItemID = (-1);
                }


                readStr = xmlElem_item.GetAttribute("ItemPrice");
                if(readStr!=String.Empty)
                {
                    int tryInt;
                    if (Int32.TryParse(readStr, out tryInt))
                    {
                        newItemXML.ItemPrice = tryInt;
                    }
                    else
                    {
                        Debug.LogError("Error: an exception captured in converting item-price: " + readStr);
                        newItemXML.ItemPrice = 0;
                    }
                }
                else
                {
                    Debug.LogError("no price, item name: " + newItemXML.ItemName);
                    newItemXML.ItemPrice = 0;
                }



                // Only the first child node's text becomes the description, and an element with no
                // children gets an empty string.
                readStr = xNode_item.ChildNodes.Item(0)?.InnerText ?? String.Empty;
                newItemXML.ItemDescription = readStr;

                // TryAdd keeps the existing entry, so a later item with a duplicate id is only
                // logged and not stored.
                if (!myItemXMLSet.TryAdd(newItemXML.ItemID, newItemXML))
                {
                    Debug.LogError("Error: item-ID " + newItemXML.ItemID + " is taken already, item name: " + newItemXML.ItemName);
                }
            }


            return (myItemXMLSet.Count);
        }

    }

    /// <summary>
    /// Plain data holder whose fields stay at 0 or null until the loader assigns them.
    /// </summary>
    public class SingleItemXML
    {
        public int ItemID;
        public String ItemName;
        public int ItemPrice;
        public String ItemDescription;

        public SingleItemXML()
        {

        }
    }
}
