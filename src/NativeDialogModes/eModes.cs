/*
 * Defines the two values a dialog mode can take.
 */
namespace NativeDialogModes
{
	public enum eModes
	{
		WEBVIEW_DIALOG_MODE,
		
		FAST_APP_SWITCH_SHARE_DIALOG
	}
}
