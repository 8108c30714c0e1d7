/*
 * A message panel that hides itself in Start, shows the given text in its Window/Text child when
 * Show is called, and closes through OnClose or the Escape key, keeping isShowing in step with its
 * active state.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageDialog : MonoBehaviour
{
    bool isShowing;

    void Start()
    {
        gameObject.SetActive(false);
        isShowing = false;
    }
    public void Show(string message)
    {
        transform.Find("Window/Text").GetComponent<Text>().text = message;
        Debug.Log("提示" + message);
        gameObject.SetActive(true);
        isShowing = true;
    }

    public void OnClose()
    {
        gameObject.SetActive(false);
        isShowing = false;
    }

    public bool IsShowing()
    {
        return isShowing;
    }

    // Update is called once per frame
    void Update()
    {
        if (IsShowing() && Input.GetKeyDown(KeyCode.Escape))
        {
            OnClose();
        }
    }


}
