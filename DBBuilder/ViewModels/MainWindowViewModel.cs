/*
 * Drives the main window that rebuilds an Access database from a model database and a damaged one,
 * following an XML task file picked from the application's data folder. The user chooses the two
 * .mdb files and the XML file, and the rebuild command starts a BackgroundWorker. The worker
 * copies both databases into a timestamped folder and runs every configured task against those
 * copies. It then fills the summary rows, while a progress event handler updates labels, progress
 * bars, the error list and a text summary. When the worker finishes, the repaired copy may replace
 * the original database, and the summary is written to a log file.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using DBBuilder.Views;
using JalbeTra;
using Microsoft.Win32;
using Prism.Commands;

namespace DBBuilder.ViewModels
{
  /// <summary>
  /// Exposes bindable state and commands for the main window. Property setters that feed CanRebuild
  /// re-query the rebuild command so the button's enabled state follows the inputs.
  /// </summary>
  public class MainWindowViewModel : ViewModelBase
  {
    /// <summary>
    /// Per-table copy statistics, filled from the copy tool's summary table after all tasks have
    /// run.
    /// </summary>
    private ObservableCollection<SummaryData> _dataRows;

    public ObservableCollection<SummaryData> DataRows
    {
      get { return _dataRows ?? (_dataRows = new ObservableCollection<SummaryData>()); }
    }

    /// <summary>
    /// Number of task-level Running events seen in the current run, used as the numerator of the
    /// overall progress bar.
    /// </summary>
    private int _count;
    /// <summary>
    /// Filled by TaskProgress with one entry per task that reports an error; a non-empty list makes
    /// the completion handler ask before overwriting the database.
    /// </summary>
    private ObservableCollection<string> _errors;

    public ObservableCollection<string> Errors
    {
      get { return _errors ?? (_errors = new ObservableCollection<string>()); }
    }


    private DelegateCommand _browseModeleCommand;

    public DelegateCommand BrowseModeleCommand
    {
      get { return _browseModeleCommand ?? (_browseModeleCommand = new DelegateCommand(BrowseModele)); }
    }

    private DelegateCommand _browseSrcBddCommand;

    public DelegateCommand BrowseSrcBddCommand
    {
      get { return _browseSrcBddCommand ?? (_browseSrcBddCommand = new DelegateCommand(BrowseSrcBdd)); }
    }

    private DelegateCommand _rebuildCommand;

    public DelegateCommand RebuildCommand
    {
      // CanRebuild is the guard, so the command stays disabled until an XML file and both database
      // paths are set.
      get { return _rebuildCommand ?? (_rebuildCommand = new DelegateCommand(Rebuild, CanRebuild)); }
    }

    private DelegateCommand _showSummaryCommand;
    public DelegateCommand ShowSummaryCommand
    {
      get { return _showSummaryCommand ?? (_showSummaryCommand = new DelegateCommand(ShowSummary)); }
    }
    private string _msg;

    public string Msg
    {
      get { return _msg; }
      set { SetProperty(ref _msg, value); }
    }

    private bool _isEnabledDetails;

    public bool IsEnabledDetails
    {
      get { return _isEnabledDetails; }
      set { SetProperty(ref _isEnabledDetails, value); }
    }

    private ObservableCollection<XmlFileItem> _xmlFiles;

    public ObservableCollection<XmlFileItem> XmlFiles
    {
      get { return _xmlFiles ?? (_xmlFiles = new ObservableCollection<XmlFileItem>()); }
    }

    private XmlFileItem _xmlFile;

    public XmlFileItem XmlFile
    {
      get { return _xmlFile; }
      set
      {
        SetProperty(ref _xmlFile, value);
        OnRaiseCmdsCansChanges();
      }
    }

    private string _execBtnText;

    public string ExecBtnText
    {
      get { return _execBtnText; }
      set
      {
        SetProperty(ref _execBtnText, value);
        OnRaiseCmdsCansChanges();
      }
    }

    private double _progressValue;

    public double ProgressValue
    {
      get { return _progressValue; }
      set { SetProperty(ref _progressValue, value); }
    }

    private double _progressValue2;

    public double ProgressValue2
    {
      get { return _progressValue2; }
      set { SetProperty(ref _progressValue2, value); }
    }

    private double _progressMaxValue;

    public double ProgressMaxValue
    {
      get { return _progressMaxValue; }
      set { SetProperty(ref _progressMaxValue, value); }
    }

    private string _labTask;

    public string LabTask
    {
      get { return _labTask; }
      set { SetProperty(ref _labTask, value); }
    }

    private string _labTaskDetails;

    public string LabTaskDetails
    {
      get { return _labTaskDetails; }
      set { SetProperty(ref _labTaskDetails, value); }
    }

    private string _copyRowLabl;

    public string CopyRowLabl
    {
      get { return _copyRowLabl; }
      set { SetProperty(ref _copyRowLabl, value); }
    }

    private string _labTaskDone;

    public string LabTaskDone
    {
      get { return _labTaskDone; }
      set { SetProperty(ref _labTaskDone, value); }
    }

    private string _bddModeleFullPath;

    public string BddModeleFullPath
    {
      get { return _bddModeleFullPath; }
      set
      {
        SetProperty(ref _bddModeleFullPath, value);
        OnRaiseCmdsCansChanges();
      }
    }

    private string _bddToRepairFullPath;

    public string BddToRepairFullPath
    {
      get { return _bddToRepairFullPath; }
      set
      {
        SetProperty(ref _bddToRepairFullPath, value);
        OnRaiseCmdsCansChanges();
      }
    }

    /// <summary>
    /// Called by each setter that affects CanRebuild, so bound buttons re-evaluate their enabled
    /// state.
    /// </summary>
    private void OnRaiseCmdsCansChanges()
    {
      RebuildCommand.RaiseCanExecuteChanged();
    }


    /// <summary>
    /// Runs the rebuild off the UI thread; Rebuild either starts it or requests cancellation,
    /// depending on IsBusy.
    /// </summary>
    private readonly BackgroundWorker _wrker = new BackgroundWorker();

    private readonly PrinotecCopyDbToolsMgr _mgr;
    /// <summary>
    /// Indented text log of non-row progress events, written to a .log file on success and shown in
    /// the summary window.
    /// </summary>
    readonly StringBuilder _summary = new StringBuilder();
    


    string _destFilenameInBackupDir = string.Empty;

    /// <summary>
    /// Set by _trait and read by the completion handler, which copies this file over the original
    /// and derives the log file name from it.
    /// </summary>
    string _repairedDbfullPathInTmpFolder = string.Empty;


    public MainWindowViewModel()
    {
      ExecBtnText = "Exécuter";
      IsEnabledDetails = false;
      _mgr = new PrinotecCopyDbToolsMgr();
      // Every progress notification from the manager's tasks goes through TaskProgress.
      _mgr.TaskProgress += TaskProgress;

      _wrker.DoWork += _wrker_DoWork;
      _wrker.WorkerSupportsCancellation = true;
      _wrker.WorkerReportsProgress = true;
      _wrker.RunWorkerCompleted += _wrker_RunWorkerCompleted;

      _initCombos();
    }

    /// <summary>
    /// Lists every .xml file in the "data" subfolder next to the running executable as a selectable
    /// configuration.
    /// </summary>
    private void _initCombos()
    {
      XmlFiles.Clear();
      ProcessModule processModule = Process.GetCurrentProcess().MainModule;
      if (processModule == null)
        return;

      var currentAppDir = Path.GetDirectoryName(processModule.FileName);
      if (currentAppDir == null)
        return;

      foreach (var filename in Directory.GetFiles(currentAppDir + "\\data\\", "*.xml"))
      {
        XmlFiles.Add(new XmlFileItem() { FullPath = filename });
      }
    }

    private void BrowseModele()
    {
      var ofd = new OpenFileDialog()
      {
        Filter = "Base de données ms access  (*.mdb)|*.mdb",
        Multiselect = false,
        Title = "Choisissez la BDD Modèle",
        CheckFileExists = true
      };
      if (ofd.ShowDialog() != true)
      {
        return;
      }
      BddModeleFullPath = ofd.FileName;

    }

    private void BrowseSrcBdd()
    {
      var ofd = new OpenFileDialog()
      {
        Filter = "Base de données ms access  (*.mdb)|*.mdb",
        Multiselect = false,
        Title = "Choisissez la BDD à réparer",
        CheckFileExists = true
      };
      if (ofd.ShowDialog() != true)
      {
        return;
      }
      BddToRepairFullPath = ofd.FileName;
    }

    /// <summary>
    /// True only when an XML file with a non-empty path is selected and both database paths are
    /// non-empty; file existence is checked later in the worker.
    /// </summary>
    private bool CanRebuild()
    {
      return (XmlFile != null) && !string.IsNullOrEmpty(XmlFile.FullPath)
           && !string.IsNullOrEmpty(BddToRepairFullPath)
           && !string.IsNullOrEmpty(BddModeleFullPath);
    }

    /// <summary>
    /// One command doubles as start and stop, and the button caption swaps between "Exécuter" and
    /// "Arrêter" to match. Stopping only raises a cancellation request, which the task loops check
    /// between tasks.
    /// </summary>
    private void Rebuild()
    {
      if (!_wrker.IsBusy)
      {
        _wrker.RunWorkerAsync();
        ExecBtnText = "Arrêter";
        IsEnabledDetails = false;
      }
      else
      {
        _wrker.CancelAsync();
        ExecBtnText = "Exécuter";
      }
    }



    /// <summary>
    /// Resets counters, collections and the summary, checks that both databases exist and loads the
    /// task configuration before running _trait. A missing file or any exception shows a message
    /// and marks the run as cancelled, so the completion handler neither overwrites nor logs.
    /// </summary>
    private void _wrker_DoWork(object sender, DoWorkEventArgs e)
    {
      
      Errors.Clear();
      DataRows.Clear();

      _summary.Clear();

      ProgressValue = 0;
      ProgressValue2 = 0;
      _count = 0;

      Msg = "Opération en cours, veuillez patienter...";

      try // loading configuration Xml file
      {
        Msg = string.Empty;

        if (!File.Exists(BddModeleFullPath))
        {
          MessageBox.Show("Fichier de la BDD Modèle n'existe pas");
          e.Cancel = true;
          return;
        }
        if (!File.Exists(BddToRepairFullPath))
        {
          MessageBox.Show("Fichier de la BDD à réparer n'existe pas");
          e.Cancel = true;
          return;
        }
        _mgr.LoadFromFile(XmlFile.FullPath);
        // The maximum is the total task count over all groups; with groups of 3 and 5 tasks it is
        // 8.
        ProgressMaxValue = _mgr.TaskGroups.Select(tg => tg.TasksList.Count).Sum();// nb of tasks => progress bar
        _trait(e);
      }
      catch (Exception er)
      {
        MessageBox.Show(er.Message);
        e.Cancel = true;
      }
    }

    /// <summary>
    /// Works only on copies. The model database is copied under a "-repaired" name, and the
    /// database to repair is copied beside it, so the original is untouched until the completion
    /// handler.
    /// </summary>
    private void _trait(DoWorkEventArgs e)
    {
      if (string.IsNullOrEmpty(BddToRepairFullPath) ||
          string.IsNullOrEmpty(BddModeleFullPath))
      {
        return;
      }
      // backup dir
      var tmpFolder = Path.GetDirectoryName(BddToRepairFullPath) + "\\" + string.Format("{0:yyyy-MM-dd_HH-mm-ss-fff}", DateTime.Now) + "\\";
      // A new folder beside the database to repair, named by the current time down to
      // milliseconds, so repeated runs do not collide.
      var di = Directory.CreateDirectory(tmpFolder);
      if (!di.Exists)
      {
        MessageBox.Show("pb creation tmp folder");
        return;
      }

      // create repared bdd 
      var repariedDbfileName = Path.GetFileNameWithoutExtension(BddToRepairFullPath) + "-repaired" +
                               Path.GetExtension(BddToRepairFullPath);
      // For a database "shop.mdb" the repaired copy is "shop-repaired.mdb" inside the timestamped
      // folder.
      _repairedDbfullPathInTmpFolder = Path.Combine(tmpFolder, repariedDbfileName);
      // The repaired database starts as a copy of the model, so it takes the model's structure and
      // receives data from the source copy.
      File.Copy(BddModeleFullPath, _repairedDbfullPathInTmpFolder);

      var sourcefullPathInTmpFolder = Path.Combine(tmpFolder, Path.GetFileName(BddToRepairFullPath));
      File.Copy(BddToRepairFullPath, sourcefullPathInTmpFolder);

      var pwd = "<database-password>";

      // With no task groups there is nothing to run, so the run is marked cancelled and nothing is
      // overwritten.
      if (_mgr.TaskGroups.Count == 0)
      {
        MessageBox.Show("TaskGroups.Count == 0");
        Msg = "TaskGroups.Count == 0";
        e.Cancel = true;
        return;
      }
      // Both connections use the Jet OLE DB provider with the same password, one on the source
      // copy and one on the repaired copy.
      string strOleDbCon1 = "Provider=Microsoft.Jet.OLEDB.4.0;data source=" + sourcefullPathInTmpFolder +
                           ";Jet OLEDB:Database Password=" + pwd + ";";
      string strOleDbCon2 = "Provider=Microsoft.Jet.OLEDB.4.0;data source=" + _repairedDbfullPathInTmpFolder +
                           ";Jet OLEDB:Database Password=" + pwd + ";";

      var dbSrc = new DbNetData(strOleDbCon1, DataProvider.OleDb);
      var dbDst = new DbNetData(strOleDbCon2, DataProvider.OleDb);


      using (var dbCopy = new DbNetCopy(dbSrc, dbDst))
      {
        dbCopy.CopyOption = CopyOptions.AppendPreserveVersionField;
        dbCopy.CopyMode = CopyModes.AllowReadOnlyFiles;


        // Tasks run in configuration order, group by group, each against the shared copy object;
        // cancellation is checked before each group and each task.
        _mgr.TaskGroups.ForEach(tg =>
        {
          if (_wrker.CancellationPending)
          {
            e.Cancel = true;
            return;
          }

          tg.TasksList.ForEach(t =>
          {
            if (_wrker.CancellationPending)
            {
              e.Cancel = true;
              return;
            }

            t.Execute(dbCopy);

          });
        });

        // Maps each row of the copy tool's summary table to a SummaryData entry for the details
        // view.
        foreach (var row in from DataRow row in dbCopy.SummaryDataTable().Select()
                            select new SummaryData()
                            {
                              TableName = row["SourceTableName"],
                              RecordsRead = row["RecordsRead"],
                              RecordsAdded = row["RecordsAdded"],
                              RecordsUpdated = row["RecordsUpdated"],
                              Exceptions = row["Exceptions"]
                            })
        {
          DataRows.Add(row);
        }

      }
    }

    

    /// <summary>
    /// Runs after DoWork ends. A cancelled run only updates the message. Otherwise it enables the
    /// details view and copies the repaired file over the original, unless errors were reported and
    /// the user answers No. It then writes the summary log. Any exception here goes to Msg instead
    /// of escaping.
    /// </summary>
    private void _wrker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      try
      {
        ExecBtnText = "Exécuter";
        Msg = e.Cancelled ? "Opération annulée." : "Opération terminée!";
        if (e.Cancelled)
        {
          Msg = "Opération annulée.";
        }
        else
        {
          Msg = "Opération terminée!";
          IsEnabledDetails = true;

          bool copyStillOk = true;
          // The question is asked only when errors exist; answering Yes or having no errors keeps
          // the overwrite.
          if (_errors.Count > 0 && // errors  exist
              MessageBox.Show("Opération terminée avec erreurs. Écraser la base de données ? OUI/NON", "ERROR", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
          {
              copyStillOk = false;
          }

          // Overwrite is allowed, so the original database to repair is replaced in place by the
          // repaired copy.
          if (copyStillOk)
            File.Copy(_repairedDbfullPathInTmpFolder, BddToRepairFullPath, true);// copy repaired db over bddToRepair

          // save run summary in external file
          using (var summaryLogFile = new StreamWriter(Path.ChangeExtension(_repairedDbfullPathInTmpFolder, ".log")))
          {
            // The log sits beside the repaired copy with a .log extension, e.g.
            // "shop-repaired.log".
            summaryLogFile.WriteLine(_summary.ToString());
          }
        }
      }
      catch (Exception er)
      {
       Msg = er.Message;
      }
    }

    /// <summary>
    /// Handles all progress levels. Errors are collected, task starts advance the main bar, Done
    /// events update the last-finished label, row copies drive the second bar and labels, and every
    /// non-row event is appended to the text summary.
    /// </summary>
    private void TaskProgress(object sender, PrinotecCopyDbToolsTaskProgressionEvent e)
    {
      if (e.TaskResult == PrinotecCopyDbToolsTaskProgressionEvent.Result.Error)
      {
        Errors.Add(e.Description + " | " + e.DoneMsg);
      }

      if ((e.TaskLevel == PrinotecCopyDbToolsTaskProgressionEvent.Level.Task) &&
          (e.TaskStage == PrinotecCopyDbToolsTaskProgressionEvent.Stage.Running))
      {
        _count++;
        LabTask = e.QuickDescr();
        // _count is an int but ProgressMaxValue is a double, so the division is fractional: the
        // 2nd of 8 tasks gives 100 * (2 / 8.0) = 25.
        ProgressValue = 100 * (_count / ProgressMaxValue);
      }
      if(e.TaskStage == PrinotecCopyDbToolsTaskProgressionEvent.Stage.Done)
      {
        LabTaskDone = e.QuickDescr();
      }

      

      if (e.TaskLevel == PrinotecCopyDbToolsTaskProgressionEvent.Level.CopyRow)
      {
        LabTaskDetails = e.QuickDescr();
        CopyRowLabl = e.Description;
        ProgressValue2 = e.ProgressPercent;
      }
      // summary
      if (e.TaskLevel != PrinotecCopyDbToolsTaskProgressionEvent.Level.CopyRow)
      {
        // Indents by two spaces per numeric level value, so a level whose value is 2 gets four
        // spaces, giving a tree-like summary.
        _summary.AppendLine(new string(' ', 2 * (int)e.TaskLevel) + e.QuickDescr());
      }
    }

    public void CloseApp()
    {
    }



    private void ShowSummary()
    {
      var smw = new SummaryWindow();
      // Hands the text summary, the table rows and the error list to a modal summary window.
      smw.DataContext = new SummaryWindowViewModel(_summary.ToString(), DataRows, _errors);
      smw.ShowDialog();
    }
  }
}
