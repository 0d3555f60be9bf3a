/*
 * Backs the summary window with a log path, the summary rows and the error messages. The
 * constructor copies the given items into collections the view model owns, so later additions to
 * or removals from the caller's collections are not seen; the items themselves are shared, not
 * cloned.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;

namespace DBBuilder.ViewModels
{
    public class SummaryWindowViewModel : ViewModelBase
    {
        #region fields

        /// <summary>
        /// Sql query result rows (xml-node-ised)
        /// </summary>
        private ObservableCollection<SummaryData> _dataRows;

        /// <summary>
        /// List of errors
        /// </summary>
        private ObservableCollection<string> _errors;

        /// <summary>
        /// Log : file path
        /// </summary>
        private string _log;

        #endregion

        #region Properties

        public ObservableCollection<SummaryData> DataRows
        {
            // Created on first read, so DataRows is never null for bindings.
            get { return _dataRows ?? (_dataRows = new ObservableCollection<SummaryData>()); }
        }

        /// <summary>
        /// List of errors
        /// </summary>
        public ObservableCollection<string> Errors
        {
            get { return _errors ?? (_errors = new ObservableCollection<string>()); }
        }

        /// <summary>
        /// Log path
        /// </summary>
        public string Log
        {
            get { return this._log; }
            // Goes through SetProperty, which raises the property change notification when the
            // value actually changes.
            set { this.SetProperty(ref _log, value); }
        }

        #endregion

        /// <summary>
        /// Ctor
        /// </summary>
        public SummaryWindowViewModel(string log, ObservableCollection<SummaryData> dataRows, ObservableCollection<string> errors)
        {
            this.Log = log;
            // Import summarizing Query Result
            this.DataRows.Clear();
            this.Errors.Clear();
            // A null dataRows or errors argument makes the foreach throw.
            foreach (var o in dataRows)
            {
                this.DataRows.Add(o);
            }
            foreach (var e in errors)
            {
                this.Errors.Add(e);
            }
        }

        #region Public method(s)

        public void ShowSummary(String log, DataRow dataRow)
        {
        }


        #endregion
    }
}
