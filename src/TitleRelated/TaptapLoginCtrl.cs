/*
 * Handles TapTap login on the title screen and reports the results to TitleManager. Start
 * initializes TapLogin. It then either reports a fixed editor identity as logged in or runs
 * CheckLoginState, which ends by calling TitleManager.OnInitalTapLoginStateCheckDone.
 * OnClickedLoginTaptap runs the interactive login and calls OnTapLoginProcessDone only on success.
 * Every status and error string is also passed to TitleManager as a system message.
 */
using UnityEngine;

using TapTap.Common;
using TapTap.Login;

namespace TitleRelated
{
    public class TaptapLoginCtrl : MonoBehaviour
    {
        private bool isEditorMode;

        // Start is called before the first frame update
        void Start()
        {
            TapLogin.Init("YOUR_TAPTAP_CLIENT_ID");

            // When isEditorMode is set, every SDK login check is skipped and a fixed name and ID
            // are reported as logged in.
            if (isEditorMode)
            {
                UpdateSystemMessage("editor-mode. assumed as already logged-in.");

                string editorForceUserName = "EditorRun_Taptap_Username";
                string editorForceUserId = "123456789012345678901234567890";
                TitleManager.Instance.OnInitalTapLoginStateCheckDone(true, editorForceUserName, editorForceUserId);
                return;
            }


            UpdateSystemMessage("Taplogin inited. checking login state...");
            CheckLoginState();
        }


        /// <summary>
        /// This method is async void, so its caller does not wait, and the result arrives later
        /// through TitleManager. A successful GetAccessToken is taken to mean a stored login
        /// exists, and any exception leaves already_logged_in false.
        /// </summary>
        async void CheckLoginState()
        {
            bool already_logged_in = false;
            try
            {
                await TapLogin.GetAccessToken();
                Debug.Log("已登录");
                already_logged_in = true;
            }
            catch (System.Exception e)
            {
                TapException exception = e as TapException;
                if (exception != null)
                {
                    //登录异常
                    string system_message = string.Format("encounter exception:{0} message:{1}", exception.code, exception.message);
                    Debug.Log(system_message);
                    UpdateSystemMessage(system_message);
                }
                else
                {
                    //其他异常
                    UpdateSystemMessage(e.ToString());
                    Debug.Log(e.ToString());
                }
            }

            // The placeholder name and ID are reported when not logged in; the profile is fetched
            // only after a successful token check.
            string userName = "unknown_name";
            string userId = "unknown_id";
            if (already_logged_in)
            {
                Profile profile = await TapLogin.GetProfile();
                string system_message = "already logged in as " + profile.name + ".";
                userName = profile.name;
                userId = profile.openid;
                UpdateSystemMessage(system_message);
            }

            TitleManager.Instance.OnInitalTapLoginStateCheckDone(already_logged_in, userName, userId);
        }

        // called by clickHandler, no need to call CheckLoginState within this function
        public async void OnClickedLoginTaptap()
        {
            string system_message = "login in process";
            bool is_login_done = false;

            try
            {
                // Any exception skips the profile fetch and the TitleManager callback, so a failed
                // or cancelled login only shows a message.
                await TapLogin.Login();
                string taptap_login_status = "TapTap 登录成功";
                is_login_done = true;
                Debug.Log(taptap_login_status);
                UpdateSystemMessage(taptap_login_status);
            }
            catch (System.Exception e)
            {
                // exception handling begin
                TapException exception = e as TapException;
                if (exception != null)
                {
                    system_message = string.Format("encounter exception:{0} message:{1}", exception.code, exception.message);

                    Debug.Log(system_message);
                    UpdateSystemMessage(system_message);
                    if (exception.code == 80002)
                    {
                        //用户取消登录
                        Debug.Log("登录取消");
                    }
                }
                else
                {
                    system_message = string.Format("encounter exception:{0}", e.Message);
                    Debug.Log(system_message);
                    UpdateSystemMessage(system_message);
                }
            }


            if (is_login_done)
            {
                Profile profile = await TapLogin.GetProfile();
                string playerName = profile.name;
                string openId = profile.openid;
                TitleManager.Instance.OnTapLoginProcessDone(playerName, openId);
            }
        }

        /// <summary>
        /// Logout runs synchronously, and any exception is shown as a system message instead of
        /// being rethrown.
        /// </summary>
        public void LogoutTaptap()
        {
            try
            {
                TapLogin.Logout();
                UpdateSystemMessage("Logout completed.");
            }
            catch (System.Exception e)
            {
                UpdateSystemMessage(e.ToString());
            }
        }

        private void UpdateSystemMessage(string message)
        {
            TitleManager.Instance.UpdateSystemMessage(message);
        }

    }
}
