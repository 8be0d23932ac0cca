/*
 * Builds Microsoft.Data.ConnectionUI connection dialogs in two ways: a factory limited to SQL
 * Server, and a loader that adds several sources and providers to an existing dialog.
 */
using Microsoft.Data.ConnectionUI;

namespace TeltaTia
{
   public static class DataConnectionDialogHelper
   {
      #region Public methods
      public static DataConnectionDialog SqlDataConnectionDialog()
      {
         // The SQL Server source is the only one offered, and it is preselected together with the
         // SQL provider.
         var dialog = new DataConnectionDialog
         {
            DataSources = { DataSource.SqlDataSource },
            SelectedDataSource = DataSource.SqlDataSource,
            SelectedDataProvider = DataProvider.SqlDataProvider
         };
         return dialog;
      }

      /// <summary>
      /// Adds five named sources, registers four providers on the dialog's unspecified source, and
      /// adds that source last. Calling it twice on one dialog adds every entry again.
      /// </summary>
      public static void LoadConfiguration(DataConnectionDialog dialog)
      {
         dialog.DataSources.Add(DataSource.SqlDataSource);
         dialog.DataSources.Add(DataSource.SqlFileDataSource);
         dialog.DataSources.Add(DataSource.OracleDataSource);
         dialog.DataSources.Add(DataSource.AccessDataSource);
         dialog.DataSources.Add(DataSource.OdbcDataSource);
         dialog.UnspecifiedDataSource.Providers.Add(DataProvider.SqlDataProvider);
         dialog.UnspecifiedDataSource.Providers.Add(DataProvider.OracleDataProvider);
         dialog.UnspecifiedDataSource.Providers.Add(DataProvider.OleDBDataProvider);
         dialog.UnspecifiedDataSource.Providers.Add(DataProvider.OdbcDataProvider);   
         dialog.DataSources.Add(dialog.UnspecifiedDataSource);
      }
      #endregion
   }
}
