using UnityEngine;

public class OnlineBackButton : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Leaving goes through OnlineMultiManager, not NearbyManager.
    /// </summary>
    public void leaveTheGame()
    {
        OnlineMultiManager.Instance.LeaveRoom();
    }
}
