/*
 * Reads a dialog XML text asset from Resources/XMLdata into dlgEventList. Each element child of
 * the root Dialog node becomes a DlgEvent with its DirectorName and DirectorID. Each element child
 * of an event becomes a DlgEventSingleSentence whose numeric attributes are parsed as 16-bit
 * integers. A bad or missing number is logged and replaced by -1, or clears hasEvent, so the load
 * carries on. Events compare equal and hash by eventID alone, and sentences by phaseID alone.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace XMLDataLoaderRelated
{
    public class DlgXMLDataLoader
    {
        public List<DlgEvent> dlgEventList;

        /// <summary>
        /// Returns -1 when the asset is missing, -2 when the XML is malformed and -4 when there is
        /// no Dialog root; otherwise it returns the event count, and dlgEventList is replaced only
        /// on that success path.
        /// </summary>
        public int LoadDialogIntoDlgEventList(String filename)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, no external resources such as referenced DTDs are fetched while
            // parsing.
            xmlDoc.XmlResolver = null;

            // filename is given without an extension and is resolved under Resources/XMLdata.
            TextAsset rawXML_asset = Resources.Load("XMLdata/" + filename, typeof(TextAsset)) as TextAsset;
            if(rawXML_asset==null)
            {
                return (-1);
            }

            try
            {
                xmlDoc.LoadXml(rawXML_asset.text);
            }
            catch(XmlException e)
            {
                return (-2);
            }
            

            if (xmlDoc == null) return (-3);
            if (xmlDoc.SelectSingleNode("Dialog") == null) return (-4);


            XmlNodeList xmlnode_events = xmlDoc.SelectSingleNode("Dialog").ChildNodes;
            // A successful load drops the events of any earlier load.
            dlgEventList = new List<DlgEvent>();

            foreach (XmlNode xNode_event in xmlnode_events)
            {
                
                DlgEvent new_event = new DlgEvent();

                // Comments, whitespace and text nodes are skipped, and the DlgEvent created above
                // for them is discarded.
                if (!(xNode_event is XmlElement xmlElem_event)) continue;

                new_event.eventName = xmlElem_event.GetAttribute("DirectorName");

                String read_ID = xmlElem_event.GetAttribute("DirectorID");
                // GetAttribute returns an empty string for a missing attribute, so a missing id
                // and an empty id are treated the same.
                if(read_ID!=String.Empty)
                {
                    try
                    {
                        // ToInt16 accepts only -32768 to 32767; a larger value throws
                        // OverflowException and non-numeric text throws FormatException, and both
                        // end in -1.
                        new_event.eventID = XmlConvert.ToInt16(read_ID);
                    }
                    catch
                    {
                        Debug.Log("Error: an exception captured in converting event ID: "+read_ID);
                        new_event.eventID = (-1);
                    }
                }
                else
                {
                  Debug.Log("no ID, event name: " + new_event.eventName);
                  new_event.eventID = (-1);    
                }

                // we're holding this for the error messages below
                int refID = new_event.eventID;

                foreach (XmlNode xNode_sentence in xNode_event.ChildNodes)
                {
                    DlgEventSingleSentence singleSentence = new DlgEventSingleSentence();
                    if (!(xNode_sentence is XmlElement xmlElem_sentence)) continue;

                    // Unlike DirectorID, an empty SentenceID is not checked first, so it goes to
                    // the catch, logs an error and becomes -1.
                    read_ID = xmlElem_sentence.GetAttribute("SentenceID");
                    try
                    {
                        singleSentence.phaseID = XmlConvert.ToInt16(read_ID);
                    }
                    catch
                    {
                        Debug.Log("Error: an exception captured in converting phaseID: "+read_ID+"; conversation ID:"+refID);
                        singleSentence.phaseID = (-1);
                    }
                     
                    read_ID = xmlElem_sentence.GetAttribute("speakerName");
                    singleSentence.speakerName = read_ID;

                    read_ID = xmlElem_sentence.GetAttribute("speakerID");
                    try
                    {
                        // An empty speakerID also takes the catch path and becomes -1.
                        singleSentence.speakerID = XmlConvert.ToInt16(read_ID);
                    }
                    catch
                    {
                        Debug.Log("Error: an exception captured in converting speakerID: "+read_ID+"; conversation ID:"+refID);
                        singleSentence.speakerID = (-1);
                    }


                    read_ID = xmlElem_sentence.GetAttribute("EventState");
                    if (read_ID != String.Empty)
                    {
                        try
                        {
                            // hasEvent turns true only when EventState parses; otherwise
                            // eventState keeps its default of 0.
                            singleSentence.eventState = XmlConvert.ToInt16(read_ID);
                            singleSentence.hasEvent = true;
                        }
                        catch
                        {
                            Debug.Log("Error: an exception captured in converting eventState: "+read_ID+"; conversation ID:"+refID);
                            singleSentence.hasEvent = false;
                        }
                    }
                    else
                    {
                        singleSentence.hasEvent = false;
                    }

                    read_ID = xmlElem_sentence.GetAttribute("emotionID");
                    if(read_ID!=String.Empty)
                    {
                        try
                        {
                            singleSentence.emotionID = XmlConvert.ToInt16(read_ID);
                        }
                        catch
                        {
                            Debug.Log("an exception captured in converting emotionID: "+read_ID);
                            singleSentence.emotionID = (-1);
                        }
                    }
                    else
                    {
                        // An empty attribute gives -1, the same as the constructor default, and
                        // this rule applies to audioID and EventID below as well.
                        singleSentence.emotionID = (-1);
                    }
                    



                    read_ID = xmlElem_sentence.GetAttribute("audioID");
                    if(read_ID!=String.Empty)
                    {
                        try
                        {
                            singleSentence.audioID = XmlConvert.ToInt16(read_ID);
                        }
                        catch
                        {
                            Debug.Log("an exception captured in converting audioID: "+read_ID);
                            singleSentence.audioID = (-1);
                        }
                    }
                    else
                    {
                        singleSentence.audioID = (-1);
                    }

                    read_ID = xmlElem_sentence.GetAttribute("EventID");
                    if(read_ID!=String.Empty)
                    {
                        try
                        {
                            singleSentence.eventID = XmlConvert.ToInt16(read_ID);
                        }
                        catch
                        {
                            Debug.Log("an exception captured in converting eventID: "+read_ID);
                            singleSentence.eventID = (-1);
                        }
                    }
                    else
                    {
                        singleSentence.eventID = (-1);
                    }




                    // Only the first child node's text is used, so <S>hi<b/>there</S> yields "hi",
                    // and a sentence with no children yields an empty string.
                    String read_sentence = xNode_sentence.ChildNodes.Item(0)?.InnerText ?? String.Empty;
                    // Turns "[[b]]hi[[/b]]" into "<b>hi</b>", so text with angle-bracket tags can
                    // be written inside the XML.
                    read_sentence = read_sentence.Replace("[[", "<");
                    read_sentence = read_sentence.Replace("]]", ">");
                    singleSentence.sentenceContent = read_sentence;
                    new_event.mySentenceList.Add(singleSentence);
                }

                // Events are added without any duplicate check, so several events with the same
                // id, for example -1, are all kept.
                dlgEventList.Add(new_event);
            }


            return (dlgEventList.Count);
        }

    }



    /// <summary>
    /// Because equality uses only eventID, two events with the same id but different names or
    /// sentences count as equal.
    /// </summary>
    public class DlgEvent : IEquatable<DlgEvent>
    {
        public String eventName;
        public int eventID;

        public List<DlgEventSingleSentence> mySentenceList;

        public DlgEvent()
        {
            mySentenceList = new List<DlgEventSingleSentence>();
        }

        ~DlgEvent()
        {
            mySentenceList.Clear();
        }

        /// <summary>
        /// The hash is the id itself, which keeps it consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return eventID;
        }

        public bool Equals(DlgEvent other)
        {
            if(other==null)
            {
                return (false);
            }
            
            return this.eventID.Equals(other.eventID);
        }

        public override bool Equals(System.Object obj)
        {
        if (obj == null)
        {   
            return (false);
        }
      
        DlgEvent objAsPart = obj as DlgEvent;
        if (objAsPart == null)
        { 
            return (false);
        }  
        else 
        {
            return this.Equals(objAsPart);
        }
        }
    }


    /// <summary>
    /// Same identity rule as DlgEvent, but keyed on phaseID, so all sentences whose id failed to
    /// parse (-1) are equal.
    /// </summary>
    public class DlgEventSingleSentence : IEquatable<DlgEventSingleSentence>
    {
        public int phaseID;
        public String speakerName;
        public int emotionID;
        public String sentenceContent;
        public int audioID;
        public int speakerID;

        public bool hasEvent;
        public int eventState;
        public int eventID;

        /// <summary>
        /// phaseID, speakerID and eventState start at 0; the ids set here start at -1.
        /// </summary>
        public DlgEventSingleSentence()
        {
            this.emotionID = (-1);
            this.audioID = (-1);
            this.eventID = (-1);
            this.hasEvent = false;
        }

        ~DlgEventSingleSentence()
        {
            
        }

        public override int GetHashCode()
        {
            return phaseID;
        }

        public bool Equals(DlgEventSingleSentence other)
        {
            if(other==null)
            {
                return (false);
            }
            
            return this.phaseID.Equals(other.phaseID);
        }

        public override bool Equals(System.Object obj)
        {
        if (obj == null)
        {   
            return (false);
        }
      
        DlgEventSingleSentence objAsPart = obj as DlgEventSingleSentence;
        if (objAsPart == null)
        { 
            return (false);
        }  
        else 
        {
            return this.Equals(objAsPart);
        }
        }
    }
}
