/*
 * Uses the SQL Server connection string from the environment to check how settings and licences
 * are stored in tblConfiguration and read back. Settings are written through the
 * sp_SetConfigSetting procedure and read by ServerAppSettings.ReadAppSettingsFromDatabase.
 * Licences go through LicensesUserControl.WriteLicenseToDatabase and the control's private
 * LoadLicenses. The last two tests need no database; they check which data sources and providers
 * DataConnectionDialogHelper puts into the connection dialog.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Text;
using Microsoft.Data.ConnectionUI;
using TeltaTia;
using Xunit;

namespace ASDataCollectionServiceAdmin.Tests
{
    public class DatabaseTests
    {
        private static readonly string Sql = Environment.GetEnvironmentVariable("TELTATIA_TEST_SQL");

        /// <summary>
        /// Saves one setting for server 0. The value is passed through ConfigValue2 as given, so
        /// strings and ints go through unchanged.
        /// </summary>
        private static void SaveSetting(SqlConnection conn, string name, object value)
        {
            using (var cmd = new SqlCommand("sp_SetConfigSetting", conn))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@ConfigName", name);
                cmd.Parameters.AddWithValue("@ConfigValue2", value);
                cmd.Parameters.AddWithValue("@ServerID", 0);
                cmd.ExecuteNonQuery();
            }
        }

        [Fact]
        public void SavedUpdateSettingsAreReadBackAndASecondSaveReplacesThem()
        {
            using (var conn = new SqlConnection(Sql))
            {
                conn.Open();
                // Two rounds save the same three names, and the second round's values must win.
                // The count query below shows the procedure updated the URL row instead of adding
                // a second one.
                foreach (var round in new[] { new object[] { "http://first.example/updates", "0", 3 }, new object[] { "http://second.example/updates", "1", 22 } })
                {
                    SaveSetting(conn, "Service Automatic Update URL", round[0]);
                    SaveSetting(conn, "Service Automatic Update Enabled", round[1]);
                    SaveSetting(conn, "Service Automatic Update Check Time [enum]", round[2]);
                }
                using (var cmd = new SqlCommand("select count(*) from tblConfiguration where ConfigName=@ConfigName and ServerID=0", conn))
                {
                    cmd.Parameters.AddWithValue("@ConfigName", "Service Automatic Update URL");
                    Assert.Equal(1, cmd.ExecuteScalar());
                }
            }

            var settings = new ServerAppSettings { SQLConnectionString = Sql };
            // A fresh settings object reads after the connection is closed. The enabled flag,
            // saved as the string 1, comes back as the number 1.
            settings.ReadAppSettingsFromDatabase(0);

            Assert.Equal("http://second.example/updates", settings.ServiceAutomaticUpdateURL);
            Assert.Equal(1, settings.ServiceAutomaticUpdateEnabled);
            Assert.Equal(22, settings.ServiceAutomaticUpdateCheckTime);
        }

        [Fact]
        public void ServerWithoutSettingsGetsTheDefaults()
        {
            var settings = new ServerAppSettings { SQLConnectionString = Sql };
            // Server 31 has no update settings, so the URL falls back to DefaultUpdateUrl and both
            // numbers to 0. The License row other tests write for 31 has another ConfigName and
            // does not count.
            settings.ReadAppSettingsFromDatabase(31);

            Assert.Equal(AutomaticUpdatesUserControl.DefaultUpdateUrl, settings.ServiceAutomaticUpdateURL);
            Assert.Equal(0, settings.ServiceAutomaticUpdateEnabled);
            Assert.Equal(0, settings.ServiceAutomaticUpdateCheckTime);
        }

        [Fact]
        public void WritingALicenseTwiceKeepsOneRowWithTheNewText()
        {
            // Both writes use server 41 with the same server and client names, so the second
            // replaces the first.
            LicensesUserControl.WriteLicenseToDatabase("<License Type=\"old\"/>", @"host\sql2", "pc1", 41, Sql);
            LicensesUserControl.WriteLicenseToDatabase("<License Type=\"new\"/>", @"host\sql2", "pc1", 41, Sql);

            using (var conn = new SqlConnection(Sql))
            using (var cmd = new SqlCommand("select ConfigValue, ConfigOwner from tblConfiguration where ConfigName='License' and ServerID=@ServerID", conn))
            {
                conn.Open();
                cmd.Parameters.AddWithValue("@ServerID", 41);
                using (var rdr = cmd.ExecuteReader())
                {
                    Assert.True(rdr.Read());
                    // ConfigValue holds the licence as UTF-8 bytes, not as text.
                    Assert.Equal("<License Type=\"new\"/>", Encoding.UTF8.GetString((byte[])rdr["ConfigValue"]));
                    // The owner ends with the upper-cased server name, its backslash turned into
                    // '#', then the upper-cased client and _License.xml. For example, host\sql2
                    // with pc1 gives HOST#SQL2_PC1_License.xml.
                    Assert.EndsWith("HOST#SQL2_PC1_License.xml", (string)rdr["ConfigOwner"]);
                    // The second Read returning false shows there is exactly one row.
                    Assert.False(rdr.Read());
                }
            }
        }

        [Fact]
        public void LicenseListShowsTheServersOfTblServersWhenShowAllIsChecked()
        {
            using (var conn = new SqlConnection(Sql))
            using (var cmd = new SqlCommand("insert tblServers (ServerName, ServerOSSerialNumber) values (@ServerName, @ServerOSSerialNumber)", conn))
            {
                conn.Open();
                cmd.Parameters.AddWithValue("@ServerName", @"otherhost\sql9");
                cmd.Parameters.AddWithValue("@ServerOSSerialNumber", "X-9");
                cmd.ExecuteNonQuery();
            }

            using (var mainForm = new MainForm { ConnectionString = Sql })
            using (var screen = new LicensesUserControl(mainForm))
            {
                // The checkbox, both lists and LoadLicenses are private and reached by reflection,
                // so renaming any of them breaks this test at run time.
                Func<string, object> field = name => typeof(LicensesUserControl).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen);
                ((CheckBox)field("chkShowAllLicenses")).Checked = true;
                typeof(LicensesUserControl).GetMethod("LoadLicenses", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(screen, null);

                // The loaded item gets an upper-cased name, the serial and a non-zero ServerID
                // from the row, and lands in NonLocalServiceItems as another machine's server.
                var item = ((ServiceItemsList)field("ServiceItems")).Single(x => x.ASServerFullName == @"OTHERHOST\SQL9");
                Assert.Equal("X-9", item.ServerOSSerialNumber);
                Assert.NotEqual(0, item.ServerID);
                Assert.Contains(item, (List<ServiceItem>)field("NonLocalServiceItems"));
            }
        }

        [Fact]
        public void SqlDialogListsOnlyTheSqlSource()
        {
            using (var dialog = DataConnectionDialogHelper.SqlDataConnectionDialog())
            {
                // The SQL-only dialog offers one source and preselects the SQL provider.
                Assert.Equal(new[] { DataSource.SqlDataSource }, dialog.DataSources);
                Assert.Same(DataProvider.SqlDataProvider, dialog.SelectedDataProvider);
            }
        }

        [Fact]
        public void FullConfigurationListsEverySourceWithTheUnspecifiedOneLast()
        {
            using (var dialog = new DataConnectionDialog())
            {
                DataConnectionDialogHelper.LoadConfiguration(dialog);

                // There are six sources with the unspecified one last, and it lists the four
                // providers in exactly this order.
                Assert.Equal(6, dialog.DataSources.Count);
                Assert.Same(dialog.UnspecifiedDataSource, dialog.DataSources.Last());
                Assert.Equal(new[] { DataProvider.SqlDataProvider, DataProvider.OracleDataProvider, DataProvider.OleDBDataProvider, DataProvider.OdbcDataProvider },
                    dialog.UnspecifiedDataSource.Providers);
            }
        }
    }
}
