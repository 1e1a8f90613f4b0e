using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CustomFramework.Tests
{
    /// <summary>
    /// Starts each test on a fresh scene, in play or edit mode, and keeps the log messages.
    /// </summary>
    internal static class TestHost
    {
        public static readonly List<(string Text, LogType Type)> Logs = new List<(string, LogType)>();

        static TestHost()
        {
            Application.logMessageReceived += (text, stackTrace, type) => Logs.Add((text, type));
        }

        public static void NewScene(bool playMode = true)
        {
            SceneManager.LoadScene("Test", new LoadSceneParameters(LoadSceneMode.Single));
            if (playMode)
                EngineHost.StartPlayMode();
            else
                EngineHost.StopPlayMode();
            EngineHost.Drawn.Clear();
            Logs.Clear();
        }

        public static bool Logged(LogType type, string part)
        {
            return Logs.Exists(l => l.Type == type && l.Text.Contains(part));
        }

        /// <summary>
        /// Adds a component to an inactive object, sets its fields, then activates it, as a scene
        /// file does before Awake.
        /// </summary>
        public static T Build<T>(string name, params (string Field, object Value)[] fields) where T : Component
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            T component = go.AddComponent<T>();
            foreach ((string field, object value) in fields)
                EngineHost.SetField(component, field, value);
            go.SetActive(true);
            return component;
        }

        public static void Frame(float deltaTime = 0.1f)
        {
            EngineHost.RunFrame(deltaTime);
        }
    }
}
