/*
 * Sets up and runs a message popup with a main button and an optional secondary action button.
 * Init localizes the three texts. When useActionButton is set, Init shows the secondary button
 * with the action sprites and gives the main button the cancel look; otherwise it hides the
 * secondary button and gives the main button the action look. An action click runs its callback
 * once and drops the close callback, so a later Close does not fire it too. Close, which the back
 * button also triggers, fires the close callback at most once and asks HyperCubeCanvas to close
 * the popup.
 */
using Opencoding.CommandHandlerSystem;
using Opencoding.Console;
using UnityEngine;
using UnityEngine.UI;

public class MessagePopup : MonoBehaviourPopup
{
	public Sprite ActionButtonSprite;
	public Sprite ActionButtonSpritePressed;
	public Sprite CancelButtonSprite;
	public Sprite CancelButtonSpritePressed;

	public Button MainButton;
	public Button SecondaryButton;

	public Text MainText;
	public Text MainBtnText;
	public Text ActionBtnText;

	private CallbackInvoker.EventCallback _messagePopUpActionButtonCB;
	private CallbackInvoker.EventCallback _messagePopUpCloseCB;
	private bool _closeOnAction = true;

    public void Init(string textLK, string mainBtnTextLK,
                     CallbackInvoker.EventCallback closeCallback = null, 
                     bool useActionButton = false,
                     CallbackInvoker.EventCallback actionCallback = null, 
                     bool closeOnAction = true,
                     string actionButtonTextLocKey = "ok_button")
	{
		IsClosable = true;
		_closeOnAction = closeOnAction;
        _messagePopUpActionButtonCB = actionCallback;
		_messagePopUpCloseCB = closeCallback;

		MainText.text = LocalizationManager.Instance.Localize(textLK);
		MainBtnText.text = LocalizationManager.Instance.Localize(mainBtnTextLK);
        ActionBtnText.text = LocalizationManager.Instance.Localize(actionButtonTextLocKey);

		SpriteState StateCancel = new SpriteState();
		SpriteState StateAction = new SpriteState();

		StateCancel.pressedSprite = CancelButtonSpritePressed;
		StateAction.pressedSprite = ActionButtonSpritePressed;

		if (useActionButton)
		{
			SecondaryButton.gameObject.SetActive(true);

			SecondaryButton.GetComponent<Image>().sprite = ActionButtonSprite;
			SecondaryButton.spriteState = StateAction;

			MainButton.GetComponent<Image>().sprite = CancelButtonSprite;
			MainButton.spriteState = StateCancel;
		}
		else
		{
			SecondaryButton.gameObject.SetActive(false);

			MainButton.GetComponent<Image>().sprite = ActionButtonSprite;
			MainButton.spriteState = StateAction;
		}
	}

	public override void HandleAndroidBackButton()
	{
		Close();
	}

	public void OnMessagePopupActionClick()
	{
		if( _messagePopUpActionButtonCB != null )
		{
			_messagePopUpActionButtonCB( null );
			_messagePopUpActionButtonCB = null;
			_messagePopUpCloseCB = null;
		}

		if(_closeOnAction)
			Close();
	}

	public void Close()
	{
		// Clearing IsClosable stops the base Update from calling Close again when Escape is
		// pressed once more.
		IsClosable = false;

		if( _messagePopUpCloseCB != null )
		{
			_messagePopUpCloseCB( null );
			_messagePopUpCloseCB = null;
		}

		HyperCubeCanvas.Instance.CloseMessagePopup();
	}
}
