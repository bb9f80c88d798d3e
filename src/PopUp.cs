/*
 * Confirmation dialog that shows Message and raises yes or no events when the matching property is
 * set, then destroys its own game object.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUp : MonoBehaviour {

    public delegate void PopUpHandler();

    public event PopUpHandler yesButtonClicked;
    public event PopUpHandler noButtonClicked;

    public string Message;
    public Text popUpMessage;
    public GameObject ad;
    public Text adLevelText;
    public Text adAmountText;

    public bool noButton
    {
        get { return no; }
        // The value is stored either way, but the handlers run and the popup is destroyed only
        // when a handler is subscribed; with none, the popup stays open.
        set { no = value;
            if (noButtonClicked != null)
            {
                noButtonClicked();
                Destroy();
            }
        }
    }

    public bool yesButton
    {
        get { return yes; }
        set { yes = value;
            if(yesButtonClicked != null)
            {
                yesButtonClicked();
                Destroy();
            }
        }
    }

    public bool no;
    public bool yes;

    // Use this for initialization
    void Start () {
        popUpMessage.text = Message;
	}

    public void Destroy()
    {
        Destroy(this.gameObject);
    }

    public void resetListeners()
    {
        if (yesButtonClicked != null)
        {
            // GetInvocationList returns a separate array, so removing each delegate while looping
            // over it leaves the event empty.
            foreach (PopUpHandler del in yesButtonClicked.GetInvocationList())
            {
                yesButtonClicked -= del;
            }
        }
        if(noButtonClicked != null)
        {
            foreach (PopUpHandler del in noButtonClicked.GetInvocationList())
            {
                noButtonClicked -= del;
            }
        }
    }
}
