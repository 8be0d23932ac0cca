/*
 * Loads the automatic-update settings with a single query of the ConfigName/ConfigValue2 rows for
 * one ServerID. SQLConnectionString must be set before the read. Rows are matched to properties by
 * their exact config name, and each property keeps its current value unless a matching row gives a
 * usable one.
 */
using System.Data.SqlClient;

namespace TeltaTia
{
    /// <summary>
    /// Application settings kept in tblConfiguration (ConfigValue2) for one ServerID; the automatic
    /// update page saves them with ServerID 0.
    /// </summary>
    public class ServerAppSettings
    {
        public string SQLConnectionString { get; set; }
        /// <summary>
        /// Used whenever no row or a NULL value is found for the URL.
        /// </summary>
        public string ServiceAutomaticUpdateURL { get; set; } = AutomaticUpdatesUserControl.DefaultUpdateUrl;
        public int ServiceAutomaticUpdateEnabled { get; set; }
        public int ServiceAutomaticUpdateCheckTime { get; set; }

        /// <summary>
        /// Reads the settings of the server; a setting without a row keeps its default.
        /// </summary>
        public void ReadAppSettingsFromDatabase(int serverID)
        {
            using (var cnn = new SqlConnection(SQLConnectionString))
            using (var cmd = new SqlCommand("select ConfigName, ConfigValue2 from tblConfiguration where ServerID=@ServerID", cnn))
            {
                cmd.Parameters.AddWithValue("@ServerID", serverID);
                cnn.Open();
                using (SqlDataReader rdr = cmd.ExecuteReader())
                {
                    while (rdr.Read())
                    {
                        // A NULL value becomes null. The URL then keeps its value, and a number
                        // fails TryParse and keeps its value too: null, "", "abc" or "1.5" all
                        // leave 0.
                        string value = rdr.IsDBNull(1) ? null : rdr.GetString(1);
                        int number;
                        // The comparison is exact and case-sensitive, and unknown names are
                        // ignored. When several rows share a name the last one read wins, and with
                        // no ORDER BY that order is not fixed.
                        switch (rdr.GetString(0))
                        {
                            case "Service Automatic Update URL":
                                ServiceAutomaticUpdateURL = value ?? ServiceAutomaticUpdateURL;
                                break;
                            case "Service Automatic Update Enabled":
                                if (int.TryParse(value, out number))
                                    ServiceAutomaticUpdateEnabled = number;
                                break;
                            case "Service Automatic Update Check Time [enum]":
                                if (int.TryParse(value, out number))
                                    ServiceAutomaticUpdateCheckTime = number;
                                break;
                        }
                    }
                }
            }
        }
    }
}
