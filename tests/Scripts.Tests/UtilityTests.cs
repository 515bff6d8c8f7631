/*
 * Tests small shared utilities: forwarding animation events by id, sending script requests to the
 * page and routing the answers, the self-creating coroutine runner, string encryption,
 * ResponseObject parsing and AxisSet rotation.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Sticky.Utils;
using UnityEngine;
using Xunit;

namespace Scripts.Tests
{
    public class UtilityTests : EngineTest
    {
        /// <summary>
        /// Receives forwarded Step messages and records each argument.
        /// </summary>
        public class Footsteps : MonoBehaviour
        {
            public List<string> heard = new List<string>();

            void Step(string foot)
            {
                this.heard.Add(foot);
            }
        }

        [Fact]
        public void AnimationEventReachesTheTargetsOfItsId()
        {
            var feet = new GameObject("Feet").AddComponent<Footsteps>();
            var model = new GameObject("Model");
            model.SetActive(false);
            var distributor = model.AddComponent<AnimationEventsDistributor>();
            // The entry sends events with id Step to the feet object. The model is kept inactive
            // while the entry is added.
            distributor.entries.Add(new DistributionDescription("Step", new[] { feet.gameObject }));
            model.SetActive(true);

            // The text before >> picks the entry and the text after it is the argument. Jump has
            // no entry, so only left is heard.
            distributor.Forward("Step>>left");
            distributor.Forward("Jump>>high");

            Assert.Equal(new[] { "left" }, feet.heard);
        }

        [Fact]
        public void ScriptRequestsReachThePageAndEachGetsItsAnswer()
        {
            string title = null, href = null;

            RawJSRequest.Run("cb(document.title);", result => title = result);
            RawJSRequest.Run("cb(location.href);", result => href = result);
            var scripts = Application.ExternalEvalScripts;
            Assert.Equal(2, scripts.Count);
            Assert.Contains("cb(document.title);", scripts[0]);
            Assert.Contains("cb(location.href);", scripts[1]);
            // The receiver name is the text between the first pair of single quotes in each
            // script. Answers go to the second request first, so each result must be matched to
            // its callback by receiver rather than by order.
            for (int i = 1; i >= 0; i--)
            {
                string receiver = scripts[i].Split('\'')[1];
                Object.FindObjectsOfType<GameObject>().Single(o => o.name == receiver).SendMessage("OnJSResponse", i == 0 ? "Home" : "page.html");
            }
            EngineHost.Run(0.1f);

            Assert.Equal("Home", title);
            Assert.Equal("page.html", href);
        }

        [Fact]
        public void RunnerCreatesItselfAndRunsTheCoroutine()
        {
            int steps = 0;

            // Count steps once, waits 0.05 seconds and steps again, so the 0.1-second run finishes
            // it with 2 steps. No runner existed before this call.
            Coroutines.Run(Count(() => steps++));
            EngineHost.Run(0.1f);

            Assert.Equal(2, steps);
            Assert.Equal("Coroutine Runner", Object.FindObjectOfType<Coroutines>().name);
        }

        private static IEnumerator Count(System.Action step)
        {
            step();
            yield return new WaitForSeconds(0.05f);
            step();
        }

        [Fact]
        public void DownloadedConfigurationEncodesAndDecodesBack()
        {
            const string text = "{\"LaserCutterCode\":\"ABC\"}";
            // The key is the full type name of ConfigurationLoader.
            string key = typeof(ConfigurationLoader).ToString();

            string stored = StringDecrypter.Encrypt(text, key);

            Assert.NotEqual(text, stored);
            Assert.Equal(text, StringDecrypter.Decrypt(stored, key));
        }

        [Fact]
        public void SmallHelpersAnswer()
        {
            var data = new object();
            var response = ResponseObject.Create(new Hashtable { { "code", "-2" }, { "message", "login" }, { "data", data } });
            // A 90-degree turn about the y axis moves right to minus forward and forward to right.
            // The 0.001 tolerance allows for float error.
            AxisSet turned = new AxisSet(Vector3.right, Vector3.up, Vector3.forward).Multiply(Quaternion.Euler(0, 90, 0));

            Assert.True(response != null);
            // The string "-2" in the table maps to NOT_LOGGED_IN, and data is kept as the same
            // object.
            Assert.Equal(ResponseObject.ResponseCode.NOT_LOGGED_IN, response.code);
            Assert.Equal("login", response.message);
            Assert.Same(data, response.data);
            Assert.True((turned.Right + Vector3.forward).magnitude < 0.001f && (turned.Forward - Vector3.right).magnitude < 0.001f);
        }
    }
}
