/*
 * Tests the service locator and the layered loading of UncleConfiguration: first values from the
 * loader's asset JSON, then an encrypted file in gameconfigs under DataPath, then a download from
 * webUrl run as a coroutine. Each test writes the stored file and sets private loader fields by
 * reflection before the first GetConfiguration call, then steps the engine until the loader's
 * coroutine ends. Serve supplies the download from a one-shot HTTP listener on a free loopback
 * port. Encoded builds payloads in the loader's format, encrypted with the loader's type name as
 * the key.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using Sticky.Utils;
using Uncle;
using Xunit;

namespace Scripts.Tests
{
    public class ServicesTests : EngineTest
    {
        [Fact]
        public void LocatorBuildsEachServiceOnceThroughItsFactory()
        {
            var configuration = Get<ConfigurationService>();

            // A second Get returns the same instance, and LASERCUTTER is the value taken from the
            // asset.
            Assert.Same(configuration, Get<ConfigurationService>());
            Assert.Equal("LASERCUTTER", configuration.GetConfiguration<UncleConfiguration>().LaserCutterCode);
            Assert.True(Get<FlurryGameService>().IsRunning);
        }

        [Fact]
        public void StoredThenDownloadedConfigurationReplaceTheAssetValues()
        {
            var stored = Path.Combine(this.DataPath, "gameconfigs", "uncle.json");
            Directory.CreateDirectory(Path.GetDirectoryName(stored));
            File.WriteAllText(stored, Encoded("STORED"));

            using (var server = Serve(Encoded("DOWNLOADED"), out var url))
            {
                var config = Load(url);
                Assert.Equal("STORED", config.LaserCutterCode);
                // The stored value holds until the download coroutine has run.
                Download();

                // The object returned by Load changes in place. HarborCode is absent from the
                // downloaded JSON and comes back empty, and the downloaded text is written over
                // the stored file unchanged.
                Assert.Equal("DOWNLOADED", config.LaserCutterCode);
                Assert.Equal(string.Empty, config.HarborCode);
                Assert.Equal(Encoded("DOWNLOADED"), File.ReadAllText(stored));
            }
        }

        [Theory]
        [InlineData("{broken", "", "Could not load the configuration from storage")]
        [InlineData("", "{broken", "Could not save the configuration file")]
        public void BrokenStoredOrDownloadedDataIsLoggedAndSkipped(string storedJson, string servedJson, string logged)
        {
            var stored = Path.Combine(this.DataPath, "gameconfigs", "uncle.json");
            Directory.CreateDirectory(Path.GetDirectoryName(stored));
            File.WriteAllText(stored, StringDecrypter.Encrypt(storedJson, typeof(ConfigurationLoader).ToString()));
            // Console output is redirected before Load because the stored file is read there. It
            // is restored in finally so a failing assertion cannot leave later tests writing into
            // this buffer.
            var log = new StringWriter();
            var previous = Console.Out;
            Console.SetOut(log);

            using (var server = Serve(StringDecrypter.Encrypt(servedJson, typeof(ConfigurationLoader).ToString()), out var url))
            {
                try
                {
                    var config = Load(url);
                    Download();
                    // In both cases the broken source is skipped and the asset value remains.
                    Assert.Equal("LASERCUTTER", config.LaserCutterCode);
                }
                finally
                {
                    Console.SetOut(previous);
                }
            }

            Assert.Contains("[ConfigurationLoader] " + logged, log.ToString());
        }

        [Theory]
        [InlineData("")]
        [InlineData("[{broken")]
        public void DefaultsWhenTheAssetHoldsNoConfiguration(string assetJson)
        {
            // An empty asset string and an unparsable one both lead to defaults: an empty code and
            // a multiplier of 1.
            typeof(ConfigurationLoader).GetField("jsonConfiguration", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Get<ConfigurationLoader>(), assetJson);

            var config = Get<ConfigurationService>().GetConfiguration<UncleConfiguration>();

            Assert.Equal(string.Empty, config.LaserCutterCode);
            Assert.Equal(1f, config.ChallengeFactorMultiplier);
        }

        private static UncleConfiguration Load(string url)
        {
            // webUrl is set before GetConfiguration so the download started by loading goes to the
            // test server.
            typeof(ConfigurationLoader).GetField("webUrl", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Get<ConfigurationLoader>(), url);
            return Get<ConfigurationService>().GetConfiguration<UncleConfiguration>();
        }

        private static void Download()
        {
            // Runs engine steps until no coroutine is registered for the loader, which means the
            // download has finished.
            StepUntil(() => !CoroutineService.HasContextStatic(Get<ConfigurationLoader>()));
        }

        private static string Encoded(string laserCutterCode)
        {
            // The payload holds one entry marked ExternalData whose JsonData is itself JSON stored
            // as a string, which is why the quotes are escaped twice.
            var json = "[{\"ExternalData\":true,\"JsonType\":\"Uncle.UncleConfiguration\",\"JsonData\":\"{\\\"laserCutterCode\\\":\\\"" + laserCutterCode + "\\\"}\"}]";
            return StringDecrypter.Encrypt(json, typeof(ConfigurationLoader).ToString());
        }

        /// <summary>Answers one request on a loopback port with the body.</summary>
        private static HttpListener Serve(string body, out string url)
        {
            // Binding to port 0 lets the system pick a free port; the probe is stopped so that
            // HttpListener can take the port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var prefix = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            // Only one BeginGetContext is issued, so a second request is never answered, and the
            // same body is sent whatever the path.
            listener.BeginGetContext(result =>
            {
                var context = listener.EndGetContext(result);
                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }, null);
            url = prefix + "uncle.json";
            return listener;
        }
    }
}
