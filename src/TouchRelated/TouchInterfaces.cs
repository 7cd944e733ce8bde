/*
 * Interfaces for touchable objects. The empty InteractableObjBase lets one reference hold any of
 * them. Each sub-interface adds a single callback; NPC approach takes a 2D position, while taps
 * and general responses take 3D ones.
 */
using UnityEngine;

namespace TouchRelated
{
    public interface InteractableObjBase { }

    public interface ClickableInterface : InteractableObjBase
    {
        void OnClick();
    }

    public interface GeneralUseInterface : InteractableObjBase
    {
        void Response(Vector3 pos);
    }

    public interface MovableObjInterface : InteractableObjBase
    {
        void Click();
    }

    public interface NPCApproachableInterface : InteractableObjBase
    {
        void OnApproachingNPC(Vector2 pos);
    }

    public interface TappableInterface : InteractableObjBase
    {
        void Tap(Vector3 pos);
    }
}
