/*
 * Round-trips the agreement config and the favorites file through ConfigManagement's save and load
 * methods. Writer and reader are separate instances, so every value the reader has must come from
 * the file. Each test deletes the file it wrote.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using Elp.Config;
using Elp.Defines;
using Xunit;
using static Elp.AP.AppAnalyzeDefine;

namespace Elp.Tests
{
    /// <summary>
    /// ConfigManagement's constructor also builds the print model and the printer queue (WPF,
    /// System.Printing), so these tests take an instance without it and call the save and load
    /// methods that the constructor and the windows call.
    /// </summary>
    public class ConfigManagementTests
    {
        /// <summary>
        /// GetUninitializedObject runs no constructor, so every field starts as null or zero. The
        /// tests set whatever the method under test reads.
        /// </summary>
        private static ConfigManagement NewConfigManagement()
        {
            return (ConfigManagement)FormatterServices.GetUninitializedObject(typeof(ConfigManagement));
        }

        private static void Load(ConfigManagement config, string method)
        {
            // Reaches the non-public load methods by name. If the name does not match, GetMethod
            // returns null and Invoke throws NullReferenceException.
            typeof(ConfigManagement).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(config, null);
        }

        /// <summary>
        /// Writes the agreement with one instance, then loads it into a fresh one.
        /// </summary>
        private static AgreementInfo WriteAndLoadAgreement(string agreement, string version)
        {
            var writer = NewConfigManagement();
            writer.AgInfo = new AgreementInfo { APAgreement = agreement, APAgreementVer = version };
            writer.WriteAPConfig();
            var reader = NewConfigManagement();
            // The uninitialized reader has no AgreementInfo for LoadAPConfig to fill.
            reader.AgInfo = new AgreementInfo();
            Load(reader, "LoadAPConfig");
            return reader.AgInfo;
        }

        [Fact]
        public void Consent_RoundTripsOnlyForTheCurrentAgreementVersion()
        {
            try
            {
                AgreementInfo agreed = WriteAndLoadAgreement(APConfigDefine.AGREEMENT_AGREE, APConfigDefine.AGREEMENT_VER);
                Assert.Equal(APConfigDefine.AGREEMENT_AGREE, agreed.APAgreement);

                // An agreement saved under another version, here "0.9", loads as no agreement,
                // with the version set to the current one.
                AgreementInfo old = WriteAndLoadAgreement(APConfigDefine.AGREEMENT_AGREE, "0.9");
                Assert.Equal(APConfigDefine.AGREEMENT_NONE, old.APAgreement);
                Assert.Equal(APConfigDefine.AGREEMENT_VER, old.APAgreementVer);
            }
            finally
            {
                File.Delete(APConfigDefine.AP_CONFIG_FILE_PATH);
            }
        }

        /// <summary>
        /// The second favorite leaves CpptXml unset, so saving must cope with a null ticket.
        /// </summary>
        [Fact]
        public void Favorites_SaveAFavouriteWhoseTicketXmlWasNeverSet()
        {
            var writer = NewConfigManagement();
            writer.FavoriteCollection = new ObservableCollection<FavoriteInfo> {
                new FavoriteInfo { FavoriteSettingName = "Poster A3", PrinterName = "Printer 1", CpptXml = "<psf:PrintTicket>A3</psf:PrintTicket>" },
                new FavoriteInfo { FavoriteSettingName = "Photo", PrinterName = "Printer 1" },
            };
            try
            {
                writer.SaveFavorite();

                var reader = NewConfigManagement();
                Load(reader, "LoadFavorite");
                // Both favorites come back, in the order they were saved.
                Assert.Equal(2, reader.FavoriteCollection.Count);
                Assert.Equal("<psf:PrintTicket>A3</psf:PrintTicket>", reader.FavoriteCollection[0].CpptXml);
                Assert.Equal("Photo", reader.FavoriteCollection[1].FavoriteSettingName);
            }
            finally
            {
                File.Delete(FavoriteDefine.FAVORITE_FILE_PATH);
            }
        }

        [Fact]
        public void Favorites_RoundTripWithTheTicketEncrypted()
        {
            var writer = NewConfigManagement();
            writer.FavoriteCollection = new ObservableCollection<FavoriteInfo> {
                new FavoriteInfo { FavoriteSettingName = "Poster A3", PrinterName = "Printer 1", CpptXml = "<psf:PrintTicket>A3</psf:PrintTicket>", PageSize = "A3" },
            };
            try
            {
                writer.SaveFavorite();
                // The plain ticket text must not appear in the file, so it is stored encoded.
                Assert.DoesNotContain("A3</psf", File.ReadAllText(FavoriteDefine.FAVORITE_FILE_PATH));

                var reader = NewConfigManagement();
                Load(reader, "LoadFavorite");
                FavoriteInfo read = Assert.Single(reader.FavoriteCollection);
                Assert.Equal("Poster A3", read.FavoriteSettingName);
                Assert.Equal("<psf:PrintTicket>A3</psf:PrintTicket>", read.CpptXml);
                Assert.Equal("A3", read.PageSize);
            }
            finally
            {
                File.Delete(FavoriteDefine.FAVORITE_FILE_PATH);
            }
        }
    }
}
