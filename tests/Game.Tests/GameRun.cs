using System;
using System.IO;
using System.Reflection;
using Example;
using StubServer;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// One run of the game as the example plays it: the server stand-in on a free port, a data
    /// folder of its own, and the Login scene from the example's scene table.
    /// </summary>
    public sealed class GameRun : IDisposable
    {
        public readonly GameServer Server = GameServer.Start();

        public GameRun()
        {
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", Server.Url);
            Engine.Quiet = true;
            Engine.PersistentDataPath = Directory.CreateTempSubdirectory("game").FullName;
            // The seeded player has signed in today already, so no daily login window covers the
            // map; a test of the first sign-in of a day clears it.
            Server.State.FindPlayer(1).extra["signgroup"]["last"] = DateTime.UtcNow.ToString("yyyy-MM-dd");
            Start();
        }

        /// <summary>
        /// Starts the game again as a new process would: no objects, no signed-in account or settings in memory.
        /// </summary>
        public void Start()
        {
            Engine.Reset();
            typeof(LoginData).GetField("mInstance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            foreach (FieldInfo field in typeof(GameSettings).GetFields(BindingFlags.Static | BindingFlags.Public))
                field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
            NetworkHandler.CookieStr = string.Empty;
            GameInfo.gIsInGymServer = false;
            SceneTable.Start();
            Engine.RunSeconds(1);
        }

        /// <summary>
        /// Signs in as the seeded player, standing where the GPS says when a position is given, and
        /// runs until the map shows what is around it.
        /// </summary>
        public GameRun SignIn(float latitude = 0, float longitude = 0)
        {
            if (latitude != 0)
            {
                Engine.InputState.latitude = latitude;
                Engine.InputState.longitude = longitude;
            }
            Do("Login.OnClickGuestLogin");
            if (!RunUntil(() => Screen().Contains("Stop s"))) throw new TimeoutException("no map");
            return this;
        }

        /// <summary>A typed line of the example.</summary>
        public string Do(string line)
        {
            string printed = Program.Run(line);
            Engine.Step();
            return printed;
        }

        public string Screen()
        {
            return Engine.Screen();
        }

        public bool RunUntil(Func<bool> condition, float seconds = 20)
        {
            return Engine.RunUntil(condition, seconds);
        }

        public static T Find<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        public void Dispose()
        {
            Engine.Reset();
            Server.Stop();
        }
    }
}
