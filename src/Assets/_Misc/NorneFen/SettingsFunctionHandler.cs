using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace TelraTia.Settings.Configurations
{
    /// <summary>
    /// The function behind a settings button: the actions it runs, and the flow actions it triggers on the way.
    /// </summary>
    public class SettingsFunctionHandler
    {
        private readonly Action[] m_Actions;

        public SettingsFunctionHandler(params Action[] actions)
        {
            m_Actions = actions;
        }

        public void InvokeActions()
        {
            if (m_Actions != null)
            {
                foreach (Action action in m_Actions)
                {
                    if (action != null)
                    {
                        action();
                    }
                }
            }
        }

        protected static void TriggerFlowAction(string actionKey, Dictionary<string, object> parameters)
        {
            FlowManager.Instance.TriggerAction(actionKey, parameters, null, LoadSceneMode.Additive);
        }
    }
}
