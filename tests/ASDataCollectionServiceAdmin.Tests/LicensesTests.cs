/*
 * Checks licence handling in MainForm, LicensesUserControl and RequestLicenseDialog with one fixed
 * licence text. The tests cover loading licences from the database into items, the verdict
 * CheckLicense gives, the message for each status, and exporting to a file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using TeltaTia;
using Xunit;

public class LicensesTests
{
    private const string License = "<License Type=\"Trial\" LicenseExpirationDate=\"2031-01-31\" ExpDate=\"2000-01-01\" SupportExpirationDate=\"2030-12-31\">"
        + "<Product Name=\"DataCollectionCube\" /><Server Name=\"SRV1\" OSSerialNumber=\"00330-80000-00000-AA123\" />"
        + "<Client Name=\"PC1\" /><Signature>q83vEjRWeJA=</Signature></License>";

    [Fact]
    public void LoadLicenses_FillsItemsFromTheirRow_AndClearsItemsWithoutOne()
    {
        var sql = Environment.GetEnvironmentVariable("TELTATIA_TEST_SQL");
        // Only server 31 gets a licence row; server 32 has none.
        LicensesUserControl.WriteLicenseToDatabase(License, "SRV1", "PC1", 31, sql);
        var withRow = new ServiceItem { ASServerFullName = "SRV1", ServerID = 31 };
        var withoutRow = new ServiceItem { ASServerFullName = "SRV2", ServerID = 32, LicenseText = "old", LicenseType = "Trial", LicenseStatus = LicenseStatusEnum.Licensed };

        using (var form = new MainForm { ConnectionString = sql })
        {
            form.LoadLicenses(new List<ServiceItem> { withRow, withoutRow });
        }

        Assert.Equal(License, withRow.LicenseText);
        // The status is InvalidProductKey, yet the type and dates are still filled from the text.
        Assert.Equal(LicenseStatusEnum.InvalidProductKey, withRow.LicenseStatus);
        Assert.Equal("Trial", withRow.LicenseType);
        // The expiry comes from LicenseExpirationDate, not from ExpDate.
        Assert.Equal("2031-01-31", withRow.LicenseExpDate);
        Assert.Equal("2030-12-31", withRow.SupportExpDate);

        // An item without a row loses its old values and its status is reset to Unknown.
        Assert.Equal(LicenseStatusEnum.Unknown, withoutRow.LicenseStatus);
        // Concatenation checks all four fields at once; since null concatenates as empty, null and
        // empty both pass.
        Assert.Equal("", withoutRow.LicenseText + withoutRow.LicenseType + withoutRow.LicenseExpDate + withoutRow.SupportExpDate);
    }

    [Fact]
    public void CheckLicense_RefusesAWellFormedLicense()
    {
        var status = LicensesUserControl.CheckLicense(License, "SRV1");

        // The licence is well-formed yet not Licensed, and the status is not Unknown either, so
        // CheckLicense must report some specific failure flag.
        Assert.False(status.HasFlag(LicenseStatusEnum.Licensed));
        Assert.NotEqual(LicenseStatusEnum.Unknown, status);
    }

    [Fact]
    public void GetLicenseStatusMessage_GivesEachStatusItsOwnText_AndJoinsCombinedFlags()
    {
        var texts = new HashSet<string>();
        // Every named enum value needs its own non-empty text. A duplicate makes HashSet.Add
        // return false, with the text as the failure message.
        foreach (LicenseStatusEnum status in Enum.GetValues(typeof(LicenseStatusEnum)))
        {
            var text = RequestLicenseDialog.GetLicenseStatusMessage(status);
            Assert.False(string.IsNullOrEmpty(text));
            Assert.True(texts.Add(text), text);
        }
        // Combined flags give their texts joined by a semicolon and a space.
        Assert.Equal("Expired; In support", RequestLicenseDialog.GetLicenseStatusMessage(LicenseStatusEnum.Expired | LicenseStatusEnum.InSupport));
    }

    [Fact]
    public void Export_ReplacesTheChosenFileWithTheExactText()
    {
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
        // The file is first filled with 2000 characters, longer than the licence, so leftover
        // bytes would show if the export did not replace the whole file.
        File.WriteAllText(path, new string('x', 2000));
        // The é makes the text non-ASCII. Encoding.UTF8.GetBytes adds no byte order mark, so the
        // file must be plain UTF-8 without one.
        var text = License.Replace("PC1", "PC-é");
        try
        {
            LicensesUserControl.WriteLicenseToCustomTextFile(text, "SRV1", "PC-é", path);

            Assert.Equal(Encoding.UTF8.GetBytes(text), File.ReadAllBytes(path));
        }
        finally
        {
            File.Delete(path);
        }
    }
}
