/*
 * Drives a single modal text prompt. Awake stores the live component in a static slot so the
 * static Show, Hide and IsVisible can reach it, and they do nothing while no instance exists. Show
 * clears the field, sets the tip and stores the callbacks. Return or the OK button calls the OK
 * callback with the typed text, while Escape or Cancel calls the cancel callback, and both then
 * hide the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class EditorInput : MonoBehaviour
{
	private static EditorInput mInstance;
	
	public GameObject m_InputPanel;
	public InputField m_InputField;
	public Text m_Tip;
	
	private InputCallback mOkCallBack;
	private InputCallback mCancelCallBack;
	
	void Awake()
	{
		mInstance = this;
	}
	
	void OnDestroy()
	{
		mInstance = null;
	}
	
	// Use this for initialization
	void Start ()
	{
		m_InputPanel.SetActive( false );
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Keys are only handled while the prompt is open. Return is checked first and returns
		// early, so a single frame never fires both callbacks.
		if ( !mInstance.m_InputPanel.activeInHierarchy )
			return;
		if ( Input.GetKeyUp (KeyCode.Return))
		{
			this.OnOkBtn();
			return;
		}
		if ( Input.GetKeyUp(KeyCode.Escape) )
		{
			this.OnCancelBtn();
		}
	}
	
	public static void Show( string tip, InputCallback okCallback, InputCallback cancelCallback=null )
	{
		if ( mInstance == null )
			return;
		
		mInstance.m_InputPanel.SetActive(true);
		mInstance.m_InputField.text = "";
		mInstance.m_InputField.ActivateInputField();
		mInstance.m_Tip.text = tip;
		mInstance.mOkCallBack = okCallback;
		mInstance.mCancelCallBack = cancelCallback;
	}
	
	public static void Hide()
	{
		if ( mInstance == null )
			return;
		mInstance.m_InputPanel.SetActive(false);
	}
	
	public static bool IsVisible()
	{
		if ( mInstance == null )
			return false;
		return mInstance.m_InputPanel.activeInHierarchy;
	}
	
	public void OnOkBtn()
	{
		if ( mOkCallBack!=null )
			mOkCallBack ( m_InputField.text );
		Hide();
	}

	public void OnCancelBtn()
	{
		if ( mCancelCallBack!=null )
			mCancelCallBack ( m_InputField.text );
		Hide();
	}
	
	public void OnEndInput()
	{
		if ( Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown (KeyCode.Return) )
		{
			OnOkBtn();
		}
	}
}
