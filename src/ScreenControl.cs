/*
 * Singleton component whose Start and instance methods all have empty bodies, so it does nothing.
 */
using UnityEngine;

public class ScreenControl : Singleton<ScreenControl>
{

    #region Unity lifecycle

    private void Start()
    {
    }

    #endregion

    #region Instance methods

    private void changeScreen()
    {
    }

    private void disableAll()
    {
    }

    private void showPopUp()
    {
    }

    #endregion
}
