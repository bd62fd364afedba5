/*
 * A debug panel that sends energy, coin or shield amounts typed into input fields to the game
 * server's cheat endpoints for the local user. Each button starts one request coroutine, and the
 * response is not read.
 */
using Core;
using System.Collections.Generic;
using Manager;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Network;

namespace UI
{
    public class CheatScreen : BaseBehaviour
    {
        [SerializeField]
        private InputField m_EnergyTextfield;

        [SerializeField]
        private InputField m_CoinsTextfield;

        [SerializeField]
        private InputField m_ShieldTextfield;
       
        private static string m_EneryCheatUrl = "cheat/energy?energy={0}&id={1}";
        private static string m_CoinsCheatUrl = "cheat/coins?coins={0}&id={1}";
        private static string m_ShieldsCheatUrl = "cheat/shields?shields={0}&id={1}";

        public void CheatButtonPressed()
        {
            StartCoroutine(StartRequest(m_EneryCheatUrl, m_EnergyTextfield.text));
        }

        public void CheatCoinsButtonPressed()
        {
            StartCoroutine(StartRequest(m_CoinsCheatUrl, m_CoinsTextfield.text));
        }

        public void CheatShieldButtonPressed()
        {
            StartCoroutine(StartRequest(m_ShieldsCheatUrl, m_ShieldTextfield.text));
        }

        /// <summary>
        /// Joins the server address and the template, then string.Format fills {0} with the raw
        /// field text and {1} with the local user id. For example, amount 50 and id 7 give
        /// .../cheat/coins?coins=50&amp;id=7. The request is disposed once it completes.
        /// </summary>
        private IEnumerator StartRequest(string cheatUrl,string amount)
        {
            string url = Client.instance.server.address + "/" + cheatUrl;
            url = string.Format(url, amount, GameManager.instance.localUser.id);
            Debug.Log("Cheating adding energy in=" + url);
            WWW www = new WWW(url);
            yield return www;
            www.Dispose();
        }
    }
}
