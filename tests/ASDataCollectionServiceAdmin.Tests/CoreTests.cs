/*
 * Checks the in-memory model without a database or service files. It covers how ServiceItem parses
 * a server name and normalises status, startup type, logon account, state and licence flags into
 * texts, flags and images. It also covers how ServiceItemsList and ListEx compare names, and how
 * BindingObservableList relays changes in MainForm's item list. The assembly attribute turns off
 * xUnit's parallel runs for every test class here, since the other classes share one database, one
 * services folder and the global Trace listeners.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using TeltaTia;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ASDataCollectionServiceAdmin.Tests
{
    public class CoreTests
    {
        [Fact]
        public void FullNameIsUpperCasedAndParsedIntoMachineInstanceAndServiceNames()
        {
            // The name is upper-cased on assignment and then split at the backslash, so host\sql2
            // yields HOST and SQL2. The service name is the base name, a '$' and the instance.
            var item = new ServiceItem { ASServerFullName = @"host\sql2" };

            Assert.Equal(@"HOST\SQL2", item.ASServerFullName);
            Assert.Equal("HOST", item.MachineName);
            Assert.Equal("SQL2", item.InstanceName);
            Assert.Equal("ASDataCollectionService$SQL2", item.ServiceName);
            // The path must agree with the static MainForm.GetServicePath for the same instance.
            Assert.Equal(MainForm.GetServicePath("SQL2"), item.ServicePath);

            // A name without a backslash is a default instance, so the service name has no '$'
            // suffix.
            var defaultInstance = new ServiceItem { ASServerFullName = "host" };
            Assert.Equal("ASDataCollectionService", defaultInstance.ServiceName);

            // Setting null clears the derived names to empty strings rather than null, and an
            // empty machine name is not taken for the local machine.
            item.ASServerFullName = null;
            Assert.Null(item.ASServerFullName);
            Assert.Equal(string.Empty, item.MachineName);
            Assert.Equal(string.Empty, item.ServiceName);
            Assert.False(item.IsRunningOnLocalMachine);
        }

        [Fact]
        public void StatusAndStartupTypeAreNormalisedAndDriveTheFlagsAndImages()
        {
            // AUTO is expanded to Automatic on assignment, and a Running status makes the item
            // both installed and running.
            var item = new ServiceItem { ServiceStatus = "Running", ServiceStartupType = "AUTO" };
            Assert.Equal("Automatic", item.ServiceStartupType);
            Assert.True(item.IsInstalled && item.IsRunning && !item.IsStopped);
            Assert.Same(SharedResourcesAdmin.StartServiceGreenAction, item.ServiceStatusImage);

            // IsRunning ignores case, yet the expected image differs from the one above, so the
            // image is not chosen from IsRunning alone.
            item.ServiceStatus = "running";
            Assert.True(item.IsRunning);
            Assert.Same(SharedResourcesAdmin.NotAllowedAction, item.ServiceStatusImage);

            item.ServiceStatus = "Pause Pending";
            Assert.True(item.IsPausePending);
            Assert.Same(SharedResourcesAdmin.PauseServiceAction, item.ServiceStatusImage);

            // An empty status is stored as Not Installed, which clears IsInstalled and falls back
            // to the warning image.
            item.ServiceStatus = "";
            Assert.Equal("Not Installed", item.ServiceStatus);
            Assert.False(item.IsInstalled);
            Assert.Same(SharedResourcesAdmin.WarningYellow16x16, item.ServiceStatusImage);
        }

        [Theory]
        [InlineData(null, false)]
        [InlineData("localsystem", false)]
        [InlineData("NetworkService", false)]
        [InlineData(@"NT AUTHORITY\NetworkService", true)]
        [InlineData(@".\svcuser", true)]
        public void CustomLogonAccountIsAnyOtherThanTheBuiltInNames(string account, bool expected)
        {
            Assert.Equal(expected, new ServiceItem { ServiceLogonAccount = account }.IsCustomUserLogonAccount);
        }

        [Fact]
        public void StateAndLicenceTextsAndImages()
        {
            var item = new ServiceItem();
            Assert.Equal("Unknown State", item.ServiceStateText);
            Assert.Same(SharedResourcesAdmin.WarningYellow16x16, item.ServiceStateImage);

            item.ServiceState = ServiceStatusEnum.NoConnection;
            Assert.Equal("No Connection", item.ServiceStateText);
            Assert.Same(SharedResourcesAdmin.ErrorRed, item.ServiceStateImage);

            // Success wins even with InvalidProductKey set. MaintenanceExceeded alone gives
            // NotAllowedAction, but adding InvalidProductKey turns it into a warning.
            item.LicenseStatus = LicenseStatusEnum.Success | LicenseStatusEnum.InvalidProductKey;
            Assert.Same(SharedResourcesAdmin.SuccessGreen16x16, item.LicenseStatusImage);
            item.LicenseStatus = LicenseStatusEnum.MaintenanceExceeded;
            Assert.Same(SharedResourcesAdmin.NotAllowedAction, item.LicenseStatusImage);
            item.LicenseStatus = LicenseStatusEnum.MaintenanceExceeded | LicenseStatusEnum.InvalidProductKey;
            Assert.Same(SharedResourcesAdmin.WarningYellow16x16, item.LicenseStatusImage);
            Assert.Equal(RequestLicenseDialog.GetLicenseStatusMessage(item.LicenseStatus), item.LicenseStatusText);
        }

        [Fact]
        public void ServiceItemsListLooksUpAndComparesWithoutCase()
        {
            // B is added before A, so index 0 sorts after index 1 by full name.
            var list = new ServiceItemsList { new ServiceItem { ASServerFullName = @"HOST\B" }, new ServiceItem { ASServerFullName = @"HOST\A" } };

            // Look-ups ignore case: the stored names are upper-cased but the queries are not.
            Assert.True(list.ContainsFullName(@"host\a"));
            Assert.False(list.ContainsFullName(@"host\c"));
            Assert.True(list.ContainsInstanceName("b"));
            Assert.True(ServiceItemsList.ComparisonByFullName(list[0], list[1]) > 0);
            // An item with a null instance name sorts before one that has a name.
            Assert.True(ServiceItemsList.ComparisonByInstanceName(new ServiceItem { InstanceName = null }, list[1]) < 0);
        }

        [Fact]
        public void ListExContainsUsesTheComparerWhenGiven()
        {
            var list = new ListEx<string> { "Alpha" };

            // A null comparer falls back to exact matching, so ALPHA misses Alpha; the case-blind
            // comparer finds it, and it also matches a null element to a null query.
            Assert.False(list.Contains("ALPHA", null));
            Assert.True(list.Contains("ALPHA", (IComparer)StringComparer.OrdinalIgnoreCase));
            Assert.False(new ListEx<int> { 1 }.Contains(2, Comparer.Default));
            Assert.True(new ListEx<string> { null }.Contains(null, (IComparer)StringComparer.OrdinalIgnoreCase));
        }

        [Fact]
        public void BindingViewOfMainFormItemsRaisesItemChangedAtTheItemsIndex()
        {
            using (var mainForm = new MainForm())
            {
                mainForm.ServiceItems.Add(new ServiceItem { ASServerFullName = @"HOST\A" });
                mainForm.ServiceItems.Add(new ServiceItem { ASServerFullName = @"HOST\B" });
                // The view is built after two items exist and must still report later changes to
                // the list underneath it.
                var view = new BindingObservableList<ServiceItem>(mainForm.ServiceItems);
                var events = new List<ListChangedEventArgs>();
                view.ListChanged += (sender, e) => events.Add(e);

                // Changing a property raises ItemChanged with that item's index, 1, and a
                // descriptor naming the property. The Add that follows raises ItemAdded at the new
                // last index, 2.
                mainForm.ServiceItems[1].ServicePort = "8090";
                mainForm.ServiceItems.Add(new ServiceItem());

                Assert.Equal(ListChangedType.ItemChanged, events[0].ListChangedType);
                Assert.Equal(1, events[0].NewIndex);
                Assert.Equal("ServicePort", events[0].PropertyDescriptor.Name);
                Assert.Equal(ListChangedType.ItemAdded, events[1].ListChangedType);
                Assert.Equal(2, events[1].NewIndex);
            }
        }
    }
}
