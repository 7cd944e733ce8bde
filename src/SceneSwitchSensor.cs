/*
 * A singleton that relays the scene-switch controller's three events (start, fully masked and
 * done), so other objects can subscribe through SceneSwitchSensor.Instance without a reference to
 * the controller. Each handler re-raises the matching event with this sensor as sender and empty
 * arguments. Awake subscribes and OnDestroy unsubscribes; both are skipped when no controller is
 * assigned.
 */
using UnityEngine;

public class SceneSwitchSensor : MonoBehaviour
{
    [SerializeField]
    private SceneRelated.SceneSwitchCtrl mySceneSwitchCtrl;
    public System.EventHandler onSceneSwitchStartHandler;
    public System.EventHandler onSceneSwitchFullyMaskedHandler;
    public System.EventHandler onSceneSwitchDoneHandler;

    //-------------------------------
    public static SceneSwitchSensor Instance { get; private set; }
    private void Awake()
    {
        // A duplicate destroys its GameObject, but because destruction is deferred it still
        // subscribes to the controller below; its OnDestroy removes those handlers.
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }

        if (mySceneSwitchCtrl != null)
        {
            mySceneSwitchCtrl.onSceneSwitchStartHandler += OnSceneSwitchStarts;
            mySceneSwitchCtrl.onSceneSwitchFullyMaskedHandler += OnSceneSwitchFullyMasked;
            mySceneSwitchCtrl.onSceneSwitchDoneHandler += OnSceneSwitchDone;
        }
    }

    private void OnDestroy()
    {
        if (mySceneSwitchCtrl != null)
        {
            mySceneSwitchCtrl.onSceneSwitchStartHandler -= OnSceneSwitchStarts;
            mySceneSwitchCtrl.onSceneSwitchFullyMaskedHandler -= OnSceneSwitchFullyMasked;
            mySceneSwitchCtrl.onSceneSwitchDoneHandler -= OnSceneSwitchDone;
        }
    }
    //-------------------------------
    private void OnSceneSwitchStarts(object sender, System.EventArgs e)
    {
        onSceneSwitchStartHandler?.Invoke(this, System.EventArgs.Empty);
    }

    private void OnSceneSwitchFullyMasked(object sender, System.EventArgs e)
    {
        onSceneSwitchFullyMaskedHandler?.Invoke(this, System.EventArgs.Empty);
    }

    private void OnSceneSwitchDone(object sender, System.EventArgs e)
    {
        // BlogActivationManager listens to this event to run its blog checks after a subscene
        // switch.
        onSceneSwitchDoneHandler?.Invoke(this, System.EventArgs.Empty);
    }

    //-------------------------------
}
