using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Per-scene message box: a text and up to three buttons labelled by their type. Any button hides
/// it; only Yes runs the action it was shown with.
/// </summary>
public class MessagePopup : MonoBehaviour
{
    public enum ButtonType { Ok, Yes, No }

    public static MessagePopup Instance;

    [SerializeField] private GameObject _panel;
    [SerializeField] private Text _message;
    /// <summary>Each button has a child "Text" for its label and calls PressButton with its index.</summary>
    [SerializeField] private Button[] _buttons;

    private ButtonType[] _types;
    private System.Action _action;

    void Awake()
    {
        // Replaced on every scene load, like GameManager.
        Instance = this;
        _panel.SetActive(false);
    }

    public void ShowMessage(string message, int buttons, ButtonType[] types, System.Action action = null)
    {
        _message.text = message;
        _types = types;
        _action = action;

        for (int a = 0; a < _buttons.Length; a++)
        {
            _buttons[a].gameObject.SetActive(a < buttons);
            if (a < buttons)
            {
                _buttons[a].transform.Find("Text").GetComponent<Text>().text = types[a].ToString();
            }
        }

        _panel.SetActive(true);
    }

    public void PressButton(int index)
    {
        _panel.SetActive(false);

        if (_types[index] == ButtonType.Yes && _action != null)
        {
            _action();
        }
    }
}
