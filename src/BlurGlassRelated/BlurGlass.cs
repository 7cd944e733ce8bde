/*
 * Drives the blur amount of a sprite's material and toggles the object's own visibility. Awake
 * resets the blur to zero and then hides the object. SetBlurGlassExtent writes to the material
 * only while the object is active, so callers must show the object with SetactiveMyself before
 * setting a blur extent.
 */
using UnityEngine;

namespace BlurGlassRelated
{
    public class BlurGlass : MonoBehaviour
    {
        public float maxBlur = 15.0f;
        SpriteRenderer myRend;

        void Awake()
        {
            myRend = GetComponent<SpriteRenderer>();

            SetBlurGlassExtent(0.0f);
            SetactiveMyself(false);
        }

        // Update is called once per frame
        void Update()
        {

        }

        public void SetactiveMyself(bool value)
        {
            if (gameObject.activeSelf != value)
            {
                gameObject.SetActive(value);
            }
        }

        /// <summary>
        /// // param 'blur_extent' range is within 0.0 (light) -> 1.0 (full blur)
        /// </summary>
        /// <param name="blur_extent"></param>
        public void SetBlurGlassExtent(float blur_extent)
        {
            if (gameObject.activeSelf)
            {
                // The extent is clamped to 0..1 and then scaled; for example, 0.5 with maxBlur 15
                // gives 7.5, and 2.0 gives 15.
                float blurValue = Mathf.Clamp(blur_extent, 0.0f, 1.0f) * maxBlur;
                myRend.material.SetFloat("_Size", blurValue);
            }
        }
    }

}
