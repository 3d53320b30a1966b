/*
 * Checks that LicenseManager calls made against a local licence test service come back with
 * Success false. The static field starts that host, and the static constructor writes its address
 * to LicenceServiceUrl, so LicenseManager's client sees the local host when first used. Parsed
 * refusals have a non-null, empty Business list. The parameterless calls that rely on a stored key
 * instead return a result whose Business is null.
 */
using System.Configuration;
using Bellabex.LicenseCheck;
using Bellabex.LicenseCheck.Rights;
using Services;
using Xunit;

namespace Veldedor.Tests
{
    /// <summary>LicenseManager against the licence stand-in; its static RestClient reads LicenceServiceUrl once, so the setting is made before its first use.</summary>
    public class LicenseManagerTests
    {
        /// <summary>
        /// Static field initialisers run before the static constructor body, so Host.BaseUrl
        /// already exists when it is copied into the setting below.
        /// </summary>
        private static readonly ServiceHost Host = TestServices.Start();

        /// <summary>
        /// An explicit static constructor runs before xunit first creates an instance of this
        /// class, so the setting is written before any test calls LicenseManager.
        /// </summary>
        static LicenseManagerTests()
        {
            ConfigurationManager.AppSettings["LicenceServiceUrl"] = Host.BaseUrl;
        }

        /// <summary>
        /// Gives the generic calls a concrete rights type whose constructor fixes Id to
        /// AppId.MediaScene.
        /// </summary>
        public class MediaSceneRights : GenericRights
        {
            public MediaSceneRights() { Id = AppId.MediaScene; }
        }

        [Fact]
        public void LogLevel1_parses_the_refusal()
        {
            // The credentials are arbitrary; only the shape of the refusal is checked.
            var rights = LicenseManager.logLevel_1<MediaSceneRights>("user@example.org", "secret");

            Assert.False(rights.Success);
            // Not null but empty means the answer was deserialised, as opposed to a default result
            // with null Business.
            Assert.NotNull(rights.Business);
            Assert.Empty(rights.Business);
        }

        [Fact]
        public void Calls_through_Execute_get_the_refusal()
        {
#pragma warning disable CS0618 // UnSubscribeTo est obsolète
            // Six calls share one check, so each one must also come back with a non-null Business.
            var answers = new[]
            {
                LicenseManager.logLevel_2<MediaSceneRights>("hash", 1),
                LicenseManager.SubscribeTo<MediaSceneRights>("key"),
                LicenseManager.SubscribeToUnlimitedDevices<MediaSceneRights>("key"),
                LicenseManager.CheckRights<MediaSceneRights>("key"),
                LicenseManager.UnSubscribe<MediaSceneRights>("key"),
                LicenseManager.UnSubscribeTo<MediaSceneRights>("key"),
            };
#pragma warning restore CS0618

            // A deserialised answer carries the empty business list; the default T of a failed call has none.
            Assert.All(answers, rights => { Assert.False(rights.Success); Assert.NotNull(rights.Business); });
        }

        [Fact]
        public void Without_a_stored_key_nothing_is_sent()
        {
#pragma warning disable CS0618
            // No key has been stored in this process, so these overloads have none to send.
            var answers = new[] { LicenseManager.CheckRights<MediaSceneRights>(), LicenseManager.UnSubscribeTo<MediaSceneRights>() };
#pragma warning restore CS0618

            Assert.All(answers, rights => { Assert.False(rights.Success); Assert.Null(rights.Business); });
        }
    }
}
