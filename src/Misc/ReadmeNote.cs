using UnityEngine;

namespace Misc //just a customized text input highlight to make notes clearer
{
    public class ReadmeNote : MonoBehaviour
    {
        /// <summary>
        /// TextArea shows the note as a multi-line box in the Inspector.
        /// </summary>
        [TextArea]
        public string note;
    }
}
