/*
 * Reads each server's licence XML from tblConfiguration and copies its status, type and dates onto
 * the service items. Alongside it sits the OS serial number from WMI, read once per process and
 * cached. LoadLicenses opens one connection and reuses a single parameterised command, changing
 * only @ServerID for each item. The status comes from LicensesUserControl.CheckLicense on the raw
 * text. Type and dates are read separately from the attributes of the License element.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Management;
using System.Xml;

namespace TeltaTia
{
    public partial class MainForm
    {
        /// <summary>
        /// Null means the serial has not been read yet; after the first read it holds a string,
        /// empty on failure, so WMI is never queried again.
        /// </summary>
        private static string _serverOSSerialNumber;

        /// <summary>
        /// Hex text of this assembly's public key (empty when the assembly is not signed).
        /// </summary>
        public static readonly string assemblyPublicKey = BitConverter.ToString(typeof(MainForm).Assembly.GetName().GetPublicKey() ?? new byte[0]).Replace("-", "");

        /// <summary>
        /// This machine's OS serial number from WMI, read once; empty when WMI fails.
        /// </summary>
        public static string ServerOSSerialNumber
        {
            get
            {
                if (_serverOSSerialNumber == null)
                {
                    string serial = string.Empty;
                    try
                    {
                        using (var searcher = new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_OperatingSystem"))
                        {
                            // The value from the last row returned is kept; with no rows the
                            // serial stays empty.
                            foreach (ManagementObject os in searcher.Get())
                            {
                                // Convert.ToString turns a null WMI value into an empty string, so
                                // the cache never holds null.
                                serial = Convert.ToString(os["SerialNumber"]);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        FileTraceListener.WriteLineException("ServerOSSerialNumber: " + ex.Message);
                    }
                    _serverOSSerialNumber = serial;
                }
                return _serverOSSerialNumber;
            }
        }

        /// <summary>
        /// Reads each item's 'License' row of tblConfiguration and checks it. An item without a row
        /// gets Unknown and empty licence fields.
        /// </summary>
        public void LoadLicenses(IEnumerable<ServiceItem> items)
        {
            using (SqlConnection cnn = new SqlConnection(ConnectionString))
            using (SqlCommand cmd = new SqlCommand("select ConfigValue from tblConfiguration where ConfigName='License' and ServerID=@ServerID", cnn))
            {
                cnn.Open();
                // Added once outside the loop; only its value changes for each item.
                SqlParameter serverID = cmd.Parameters.Add("@ServerID", System.Data.SqlDbType.SmallInt);
                foreach (ServiceItem item in items)
                {
                    serverID.Value = item.ServerID;
                    // A missing row (null), a NULL value (DBNull) and a non-binary column all
                    // become null through the as-cast, and so give empty text.
                    byte[] value = cmd.ExecuteScalar() as byte[];
                    string text = value == null ? string.Empty : System.Text.Encoding.UTF8.GetString(value);

                    string type = string.Empty, licenseExpDate = string.Empty, supportExpDate = string.Empty;
                    LicenseStatusEnum status = LicenseStatusEnum.Unknown;
                    if (text.Length > 0)
                    {
                        // The status is taken from the raw text before parsing. If the XML parse
                        // fails below, the status stands while the other fields stay empty.
                        status = LicensesUserControl.CheckLicense(text, item.ASServerFullName);
                        try
                        {
                            XmlDocument doc = new XmlDocument();
                            // With no resolver, external DTDs and entities referenced by the
                            // stored text are not fetched.
                            doc.XmlResolver = null;
                            doc.LoadXml(text);
                            // Text that is not XML, or that has no License element, throws here
                            // (on LoadXml, or on null.Attributes); the catch logs it.
                            XmlAttributeCollection license = doc.SelectSingleNode("//License").Attributes;
                            type = license["Type"] != null ? license["Type"].Value : string.Empty;
                            // Prefers LicenseExpirationDate, falls back on ExpDate, and otherwise
                            // gives empty.
                            licenseExpDate = license["LicenseExpirationDate"] != null ? license["LicenseExpirationDate"].Value
                                : license["ExpDate"] != null ? license["ExpDate"].Value : string.Empty;
                            supportExpDate = license["SupportExpirationDate"] != null ? license["SupportExpirationDate"].Value : string.Empty;
                        }
                        catch (Exception ex)
                        {
                            FileTraceListener.WriteLineException("LoadLicenses: " + ex.Message);
                        }
                    }
                    // All five fields are written for every item, so a licence row that has
                    // disappeared clears the values from an earlier load.
                    item.LicenseText = text;
                    item.LicenseStatus = status;
                    item.LicenseType = type;
                    item.LicenseExpDate = licenseExpDate;
                    item.SupportExpDate = supportExpDate;
                }
            }
        }
    }
}
