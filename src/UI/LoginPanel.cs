/*
 * Raises LoginInit with the login, password and code fields, in that order, read at the moment the
 * button is clicked.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace NorsaVio.UI
{
    public class LoginPanel : MonoBehaviour
    {
        public TMP_InputField LoginInput;
        public TMP_InputField PasswordInput;
        public TMP_InputField CodeInput;
        public Button LoginButton;

        public event Action<string, string, string> LoginInit;

        private void Awake()
        {
            LoginButton.onClick.AddListener(() => LoginInit?.Invoke(LoginInput.text, PasswordInput.text, CodeInput.text));
        }
    }
}
