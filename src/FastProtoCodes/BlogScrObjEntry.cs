/*
 * Asset holding one blog's id, its layout elements, a BlogCondition and a description field.
 */
using BlogRelated;
using UnityEngine;
using UnityEngine.UI;

namespace FastProtoCodes {
    public class BlogScrObjEntry : ScriptableObject {
        public int myId;
        public BlogContentElem[] myElems;
        public BlogCondition myCondition;
        public string descriptionInEditor;
    }
}
