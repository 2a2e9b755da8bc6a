/*
 * Login screen panel that only runs its base start logic.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginPanel : WPanel
{   
    public LoginPanel():base("login_panel",int.MinValue,false)
    {

    }
    public override void DoStart()
    {
        base.DoStart();
    }
}
