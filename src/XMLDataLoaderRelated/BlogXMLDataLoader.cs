/*
 * Loads blog entries from an XML text asset under Resources/XMLdata and serves them by integer id.
 * LoadBLogXMLData replaces any earlier set and reads each element child of the BlogList root as
 * one blog, with BlogName and BlogID attributes. The inner text of each of that blog's child nodes
 * becomes one sentence, in order. It returns the number stored, or a negative code: -1 for a
 * missing asset, -2 for malformed XML, -4 for a missing root. GetBlogXMLDataById works only after
 * a load.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace XMLDataLoaderRelated
{
    public class SingleBlogXML
    {
        public int BlogID;
        public string BlogName;
        public List<string> BlogSenList;

        public SingleBlogXML()
        {
            // -1 marks an entry that has no usable id.
            BlogID = -1;
            BlogName = "unassigned";
            BlogSenList = new List<string>();
        }
    }

    public class BlogXMLDataLoader
    {
        Dictionary<int, SingleBlogXML> myBlogXMLSet;

        public SingleBlogXML GetBlogXMLDataById(int blog_id)
        {
            if (myBlogXMLSet == null)
            {
                Debug.LogError("blog-set not loaded.");
                return null;
            }

            SingleBlogXML blogXML;
            // For a missing id it logs an error and returns null, because TryGetValue leaves
            // blogXML at its default.
            if (!myBlogXMLSet.TryGetValue(blog_id, out blogXML))
            {
                Debug.LogError("attempting to find item(" + blog_id + ") but issue occured");
            }
            return blogXML;
        }

        /// <summary>
        /// Load blog-xml , returns number of data loaded.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public int LoadBLogXMLData(string filename)
        {
            XmlDocument myXMLDocument = new XmlDocument();
            // With no resolver set, external entities and DTD references in the asset are not
            // fetched.
            myXMLDocument.XmlResolver = null;

            // The set is replaced before any check, so a failed load leaves an empty set rather
            // than the previous data.
            myBlogXMLSet = new Dictionary<int, SingleBlogXML>();

            TextAsset xmlData = (TextAsset)Resources.Load("XMLdata/" + filename, typeof(TextAsset));
            if (xmlData == null)
            {
                return -1;
            }

            // 讀取 xml
            try
            {
                myXMLDocument.LoadXml(xmlData.text);
            }
            catch (XmlException)
            {
                return -2;
            }

            if (myXMLDocument == null)
            {
                return -3;
            }

            XmlNode root = myXMLDocument.SelectSingleNode("BlogList");
            if (root == null)
            {
                return -4;
            }

            foreach (XmlNode node in root.ChildNodes)
            {
                SingleBlogXML curItem = new SingleBlogXML();

                // Comments, text and other non-element children of the root are skipped.
                if (!(node is XmlElement element))
                {
                    continue;
                }

                // 讀取單項資料
                curItem.BlogName = element.GetAttribute("BlogName");

                // ID
                string id = element.GetAttribute("BlogID");
                if (id != string.Empty)
                {
                    int result;
                    if (int.TryParse(id, out result))
                    {
                        curItem.BlogID = result;
                    }
                    else
                    {
                        Debug.LogError("Error: an exception captured in converting blog-ID: " + id);
                        curItem.BlogID = -1;
                    }
                }
                else
                {
                    Debug.LogError("no ID, item name: " + curItem.BlogName);
                    curItem.BlogID = -1;
                }

                // Every child node, not only elements, adds its inner text as a sentence.
                XmlNodeList sentenceNodes = node.ChildNodes;
                for (int i = 0; i < sentenceNodes.Count; i++)
                {
                    string curSen = sentenceNodes.Item(i).InnerText;
                    curItem.BlogSenList.Add(curSen);
                }

                // For duplicate ids the first entry is kept; entries without a valid id all share
                // -1, so only the first of them is stored.
                if (!myBlogXMLSet.TryAdd(curItem.BlogID, curItem))
                {
                    Debug.LogError("Error: blog-ID " + curItem.BlogID + " is taken already, blog name: " + curItem.BlogName);
                }
            }

            return myBlogXMLSet.Count;
        }
    }
}
