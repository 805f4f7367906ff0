/*
 * Runs a transient hydraulic analysis as a chain of external programs that pass files to each
 * other. Run exports the scenario to an INP file in a ".calc" folder next to the result file. It
 * then runs the preprocessor executable to turn that file into the engine's fixed-name input and
 * runs hamm.exe in the same folder. Afterwards it reads the engine's temporary files back: the
 * report and log are renamed or rewritten with labels, error marker files become notifications or
 * exceptions, and the binary results and viewer file are written. RunTimestepCalculator reuses
 * only the export step to get timing data, and OpenJavaViewer launches a Java viewer on a finished
 * .hof file.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Security.Principal;
using System.Text;
using System.Threading;

using Syrofen.Calculations.Hammer.ResultReader;
using Syrofen.Calculations.Support;
using Syrofen.Domain;
using Syrofen.Domain.ModelingObjects;
using Syrofen.Domain.ModelingObjects.Water;
using Syrofen.Framework;
using Syrofen.Support.Library;
using Syrofen.Support.Support;
using Syrofen.Support.User;
using Syrofen.Support.Win32Api;

using Syrofen.Calculations.Hammer.Domain.Support;
using Syrofen.Idaho.HAMMER.Integration;
using Syrofen.Idaho.HAMMER.Integration.FourQuadrantCurveWriter;
using Syrofen.Idaho.HAMMER.Integration.Support;
using Syrofen.Calculations.Hammer.Writer;
using Syrofen.Calculations.Hammer.HOFWriter;
using Syrofen.Calculations.Hammer.Support;
using Syrofen.Framework.Manager;
using Syrofen.Support;

namespace Syrofen.Calculations.Hammer.Domain
{
  /// <summary>
  /// Each instance is bound to one data set, unit manager and pair of switches for its whole life.
  /// Nothing in this class clears the notification list, so reusing an instance carries earlier
  /// messages forward.
  /// </summary>
  public class HammerEngineWrapper
  {
    /// <summary>
    /// useJavaHOFCreator makes BuildHOFFile launch an external jar instead of the in-process
    /// writer. validateOnly makes Run stop after the export and is also passed to the exporter.
    /// </summary>
    public HammerEngineWrapper(IDomainDataSet domainDataSet, string appTrademarkedLabel, HammerUnitManager unitManager, bool useJavaHOFCreator, bool validateOnly)
    {
      m_UserNofiticationList = new ArrayList();
      m_AppTrademarkedLabel = appTrademarkedLabel;
      m_DomainDataSet = domainDataSet;
      m_HammerUnitManager = unitManager;
      m_UseJavaHOFCreator = useJavaHOFCreator;
      m_ValidateOnly = validateOnly;
    }

    /// <summary>
    /// Exports to a throwaway temp file only so that the exporter computes the time information.
    /// The export's success flag is ignored. The result is whatever CreateHammerINPFile stored in
    /// m_TimestepInfo, or the initial default if the export did not get that far.
    /// </summary>
    public TimestepInfo RunTimestepCalculator(INumericalEngineInput engineInput, int scenarioID, IProgressIndicator loaderProgressIndicator)
    {
      string inpFilename = Path.GetTempFileName();
      try
      {
        HammerIndexToIDManager fortranIndexToIdManager;
        CreateHammerINPFile(engineInput, DomainDataSet, scenarioID, inpFilename, loaderProgressIndicator,
                            out fortranIndexToIdManager, true);
      }
      finally
      {
        // Runs even when the export throws. The deleted name is the one from GetTempFileName,
        // which had already created an empty file under it.
        File.Delete(inpFilename);
      }
      
      return m_TimestepInfo;
    }

    /// <summary>
    /// Returns null when the .hof file does not exist. Otherwise it writes the unit definition file
    /// for the viewer, starts the viewer without waiting for it to end, and blocks until the viewer
    /// signals that it is up or exits. The caller receives the live Process.
    /// </summary>
    public static Process OpenJavaViewer(string hofFilename, string projectNameForViewerTitle, NumericPresentationManager npm)
    {
      Process process = null;
      if (File.Exists(hofFilename))
      {
        ViewerUnitDefinitionFileCreator udfCreator = new ViewerUnitDefinitionFileCreator();
        udfCreator.CreateUnitDefinitionFile(hofFilename, npm);

        // Uses the Windows Swing look and feel and runs the jar with a heap of 32 MB initial and
        // 512 MB maximum.
        string javaLaunchCommandLine = "-Dswing.defaultlaf=com.sun.java.swing.plaf.windows.WindowsLookAndFeel -jar -Xms32M -Xmx512M HammerViewer.jar";
        // The paths are quoted so that spaces survive. RunJavaEXE later turns every backslash in
        // this whole line, including these paths, into a forward slash.
        string javaArguments = String.Format("{0} \"{1}\" \"{2}\"", javaLaunchCommandLine, hofFilename, projectNameForViewerTitle);
        
        string javaNotificationFilename = GetNoticationFilename(Path.GetDirectoryName(hofFilename));
        // A notification file left over from an earlier viewer would end the wait loop at once, so
        // it is removed before launching.
        DeleteNotificationFile(javaNotificationFilename);
        
        // With waitForProcessToEnd false, RunEXE hands back the running process instead of
        // disposing it.
        RunJavaEXE(javaArguments, ApplicationPath, false, out process);

        // Wait for the notification file to be created or the Process to exit
        // before we get out of this process
        while(!File.Exists(javaNotificationFilename) && !process.HasExited)
        {
          // Polls every 50 ms with no timeout. A viewer that neither writes the file nor exits
          // keeps the caller here.
          Thread.Sleep(50);
          process.Refresh();
        }
      }

      return process;
    }

    /// <summary>
    /// Shared by the exporter, the four-quadrant curve writer and the message builder, which all
    /// append to it. DoEnginePostProcessing packs its whole content into the fatal-error exception.
    /// </summary>
    public ArrayList UserNotificationList
    {
      get { return m_UserNofiticationList; }
    }

    #region Main Steps of Engine Run Process
    /// <summary>
    /// Runs the transient analysis of a scenario, step by step: exports the INP file into the
    /// run's working folder (and stops there when only validating), has the preprocessor make the
    /// engine input, runs the engine, then writes the binary results (.hmr) and the viewer file
    /// (.hof). The working folder and the report (.rpt), log (.hut) and viewer files are named
    /// after the .hmr file without its extension.
    /// </summary>
    /// <returns>True when every step succeeded.</returns>
    public bool Run(INumericalEngineInput engineInput, string hammerResultFilename, int scenarioID, IProgressIndicator loaderProgressIndicator, IProgressIndicator resultProgressIndicator)
    {
      // Example: "C:\Runs\Model.hmr" gives the base "C:\Runs\Model", the folder
      // "C:\Runs\Model.calc" and the INP "C:\Runs\Model.calc\Model.inp". CreateDirectory returns
      // an existing folder without error, so files from an earlier run can still be there; that is
      // why DoEnginePreProcessing clears them.
      string projectBaseFilename = Path.Combine(Path.GetDirectoryName(hammerResultFilename), Path.GetFileNameWithoutExtension(hammerResultFilename));
      string calculationPath = Directory.CreateDirectory(projectBaseFilename + ".calc").FullName;
      string inpFilename = Path.Combine(calculationPath, Path.GetFileName(projectBaseFilename) + ".inp");

      HammerIndexToIDManager indexToIdManager;
      // Validate-only runs still perform the export, so its validation notifications are collected
      // before returning.
      if (!CreateHammerINPFile(engineInput, DomainDataSet, scenarioID, inpFilename, loaderProgressIndicator, out indexToIdManager, false))
        return false;
      if (m_ValidateOnly)
        return true;

      // The engine takes no arguments: it reads its input under this fixed name in its working
      // folder.
      string engineInputFilename;
      // The preprocessor writes Forhyd.dat next to the INP. The method then renames it to
      // Forhyd.TMP and returns that full path.
      if (!RunMiddlewareToGenerateEngineInput(inpFilename, "Forhyd", out engineInputFilename))
        return false;
      // Besides returning false, this call can throw EngineFatalErrorException or
      // EngineCancelException. Both pass straight out of Run.
      if (!RunHammerFortranEngine(engineInput, engineInputFilename, projectBaseFilename, indexToIdManager, resultProgressIndicator, inpFilename))
        return false;

      // Built over the calculation folder and the index map from the export. Both writers below
      // use this same object.
      IHammerEngineResultData engineData = new HammerEngineResultData(calculationPath, indexToIdManager);
      // The && operator means the .hof file is not built when writing the .hmr file fails.
      return ImportHammerResults(DomainDataSet, engineData, scenarioID, hammerResultFilename, calculationPath, resultProgressIndicator)
        && BuildHOFFile(DomainDataSet, engineData, projectBaseFilename + ".hof", calculationPath, resultProgressIndicator, ShouldGenerateAnimationData(DomainDataSet, scenarioID));
    }

    /// <summary>
    /// Uses the scenario's active time step and the INP format chosen by the ini file. Each call
    /// overwrites m_TimestepInfo. filename is passed by ref, but any change the exporter makes
    /// stays inside this method; callers keep their own name. Later steps treat a null
    /// indexToIdManager as "no index map": the files are only renamed and no labels are
    /// substituted.
    /// </summary>
    private bool CreateHammerINPFile(INumericalEngineInput engineInput, IDomainDataSet dataSet, int scenarioID, string filename, IProgressIndicator loaderProgressIndicator, out HammerIndexToIDManager indexToIdManager, bool exportForTimestepCalculator)
    {
      IScenario scenarioToUse = (IScenario)dataSet.ScenarioManager.Element(scenarioID);
      int currentTimestep = scenarioToUse.ActiveTimeStep;

      HammerExportFormat exportFormat = DetermineExportFormat();
      
      HammerExporter exporter = new HammerExporter(loaderProgressIndicator, engineInput, exportForTimestepCalculator);
      HammerExportResult exportResult = exporter.Export(UserNotificationList, dataSet, scenarioToUse, Path.GetDirectoryName(filename), AppTrademarkedLabel, CurrentUnitSystemType, currentTimestep, exportFormat, ref filename, m_ValidateOnly, out indexToIdManager);

      m_TimestepInfo = exporter.GetTimeInfo();

      return exportResult == HammerExportResult.Success;
    }

    /// <summary>
    /// Reads UseShortInpFormat from the [HAMMER] section of syrofen.ini in the application folder.
    /// A missing file or key gives the default 0 and therefore HammerEngine10. Any nonzero value
    /// selects Hammer71FormatOnly.
    /// </summary>
    HammerExportFormat DetermineExportFormat()
    {
      uint useShortFormat = Kernel32Dll.GetPrivateProfileInt("HAMMER", "UseShortInpFormat", 
        0,
        Path.Combine(ApplicationPath, "syrofen.ini"));
      if (useShortFormat == 0)
      {
         return HammerExportFormat.HammerEngine10;
      }
      else
      {
        return HammerExportFormat.Hammer71FormatOnly;
      }
    }

    /// <summary>
    /// Builds six quoted arguments: the INP path, two fixed flags, the output folder, the base
    /// output name and a relative ini path. The relative path resolves against the working
    /// directory, which is the application folder. The method succeeds only when the preprocessor
    /// exits with code 0 and leaves a non-empty .dat file. On failure engineInputFilename stays
    /// empty.
    /// </summary>
    private bool RunMiddlewareToGenerateEngineInput(string inpFile, string baseOutputFilename, out string engineInputFilename)
    {
      engineInputFilename = string.Empty;

      string path = Path.GetDirectoryName(inpFile);
      string csfInput = "\"" + inpFile + "\"";
      string unitSystemSetting = "\"8\"";
      string outputPath = "\"" + path + "\"";
      string outputFilename = "\"" + baseOutputFilename + "\"";
      string syrofenIniPath = "\".\\\"";
      string tstepCalcFlag = "\"1\"";
      
      string commandLine = string.Format("{0} {1} {2} {3} {4} {5}", csfInput, unitSystemSetting, outputPath, outputFilename, syrofenIniPath, tstepCalcFlag);
      bool result = RunEXE(Path.Combine(ApplicationPath, "HammerPreprocessor.exe"), commandLine, ApplicationPath);

      if (result)
      {
        // the dat file is dumped in the same directory as the INP file
        string datFullPath = Path.Combine(path, baseOutputFilename + ".dat");
        if (File.Exists(datFullPath))
        {
          FileInfo fileInfo = new FileInfo(datFullPath);
          if (fileInfo.Length <= 0)
          {
            result = false;
          }
          else
          {
            // Example: "...\Model.calc\Forhyd.dat" becomes "...\Model.calc\Forhyd.TMP". Any
            // existing .TMP is deleted first because File.Move throws when the destination already
            // exists.
            engineInputFilename = Path.ChangeExtension(datFullPath, ".TMP");
            
            if (File.Exists(engineInputFilename))
            {
              File.Delete(engineInputFilename);
            }
            File.Move(datFullPath, engineInputFilename);
          }
        }
        else
        {
          result = false;
        }
      }
      return result;
    }

    /// <summary>
    /// Only the folder of engineInputFilename is used, because the engine finds its input by its
    /// fixed name.
    /// </summary>
    private bool RunHammerFortranEngine(INumericalEngineInput engineInput, string engineInputFilename, string projectBaseFilename, HammerIndexToIDManager indexToIdManager, IProgressIndicator resultProgressIndicator, string inpFilename)
    {
      string calculationPath = Path.GetDirectoryName(engineInputFilename);

      DoEnginePreProcessing(calculationPath);

      // The result of RunEXE is not checked here. Whether the run succeeded is decided afterwards
      // from the error marker files the engine leaves behind.
      RunEXE(Path.Combine(ApplicationPath, "hamm.exe"), string.Empty, calculationPath);

      // Post-processing either returns a result or throws. An Error result (Forerr1.tmp present
      // with no notifications) becomes false.
      if (DoEnginePostProcessing(engineInput, calculationPath, projectBaseFilename, indexToIdManager, resultProgressIndicator, inpFilename) == HammerRunResult.Success)
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Writes the .hmr file from engineData using the caller's progress indicator and returns the
    /// writer's success flag.
    /// </summary>
    private bool ImportHammerResults(IDomainDataSet dataSet, IHammerEngineResultData engineData, int scenarioID, string filenameToCreate, string fortranResultFilesDirectory, IProgressIndicator progressIndicator)
    {
      bool result = false;
      
      IProgressIndicator localProgressIndicator = null;
      try
      {
        localProgressIndicator = new NullProgressIndicator();
        
        StatusManager statusManager = new StatusManager(TextManager.Current["hihir.HAMMERResultReader"], TextManager.Current["hihir.HAMMERResultReader"], localProgressIndicator);
        
        HammerBinaryResultFileWriter writer = new HammerBinaryResultFileWriter();
        result = writer.WriteHammerResultInformationToFile(filenameToCreate, engineData, progressIndicator);
      }
      finally
      {
      }

      return result;
    }

    /// <summary>
    /// The old .hof file is deleted up front, so a failed build cannot leave a stale viewer file
    /// behind. The animation flag reaches only the in-process writer. The jar receives the file
    /// name, its folder, the engine-file folder and a fixed flag.
    /// </summary>
    private bool BuildHOFFile(IDomainDataSet domainDataSet, IHammerEngineResultData engineDataAccessor, string hofFilename, string fortranFilesPath, IProgressIndicator progressIndicator, bool shouldGenerateAnimationData)
    {
      if (File.Exists(hofFilename))
      {
        File.Delete(hofFilename);
      }

      bool result = true;
      if (m_UseJavaHOFCreator)
      {
        string javaLaunchCommandLine = "-jar -Xms32M -Xmx512M HammerHOF.jar";
        string hofFilenameNoPath = Path.GetFileName(hofFilename);
        string hofPath = Path.GetDirectoryName(hofFilename);
        string indicator = "1";

        string javaArguments = string.Format("{0} \"{1}\" \"{2}\" \"{3}\" {4}", javaLaunchCommandLine, hofFilenameNoPath, hofPath, fortranFilesPath, indicator) ;
        // This call waits for the JVM to exit, and only exit code 0 counts as success.
        result = RunJavaEXE(javaArguments, ApplicationPath);
      }
      else
      {
        HammerHOFWriter writer = new HammerHOFWriter(shouldGenerateAnimationData);
        result = writer.BuildHOFFile(hofFilename, engineDataAccessor, progressIndicator);
      }

      return result;
    }

    #endregion

    #region Execution Methods
    /// <summary>
    /// Waits for the process to end; success means exit code 0.
    /// </summary>
    private static bool RunEXE(string exeFilename, string commandLine, string workingDirectory)
    {
      Process process;
      return RunEXE(exeFilename, commandLine, workingDirectory, true, out process);
    }

    /// <summary>
    /// Starts the process without a window. When waiting, it disposes the process, sets process to
    /// null and returns true only for exit code 0. When not waiting, it returns true at once with
    /// the live process.
    /// </summary>
    private static bool RunEXE(string exeFilename, string commandLine, string workingDirectory, bool waitForProcessToEnd, out Process process)
    {
      ProcessStartInfo startInfo = new ProcessStartInfo(exeFilename, commandLine);
      startInfo.CreateNoWindow = true;
      startInfo.WorkingDirectory = workingDirectory;

      if( TestUnitPermission.IsTestUnitRunning() )
      {
        // during test unit it needs to run in the same user context as the test unit. Otherwise
        // it can't write out to the temporary area.
        startInfo.UseShellExecute = false;
        StringDictionary keyValuePairs = startInfo.EnvironmentVariables;
        // StringDictionary keys are case-insensitive, so "path" also matches "Path". If no PATH
        // variable exists, nothing is added.
        if( keyValuePairs.ContainsKey( "path" ) )
        {
          keyValuePairs["path"] += ";" + workingDirectory;
        }
      }

      Process localProcess = Process.Start(startInfo);

      TraceLibrary.WriteLine( HmTraceLevel.Verbose, typeof( HammerEngineWrapper ), "RunEXE", 
        string.Format( "Running process: {0} {1} from {2}", exeFilename, commandLine, workingDirectory));

      // Set before the wait branch because the process is disposed there; only the non-waiting
      // branch hands it out.
      process = null;

      if (waitForProcessToEnd)
      {
        ProcessLibrary.WaitForExit(localProcess);
        int exitCode = localProcess.ExitCode;
        localProcess.Dispose();

        if (exitCode != 0)
        {
          TraceLibrary.WriteLine(HmTraceLevel.Warning, typeof(HammerEngineWrapper), "RunEXE",
            string.Format("Error returned from process: {0} {1} from {2}", exeFilename, commandLine, workingDirectory));
        }

        return exitCode == 0;
      }

      process = localProcess;
      return true;
    }

    private static bool RunJavaEXE(string commandLine, string workingDirectory)
    {
      Process process;
      return RunJavaEXE(commandLine, workingDirectory, true, out process);
    }

    private static bool RunJavaEXE(string commandLine, string workingDirectory, bool waitForProcessToEnd, out Process process)
    {
      // Every backslash becomes a slash, for example "C:\Runs\Model.hof" becomes
      // "C:/Runs/Model.hof". Java on Windows accepts either separator.
      commandLine = commandLine.Replace(Path.DirectorySeparatorChar, '/');
      return RunEXE(GetJavaExeFilename(), commandLine, workingDirectory, waitForProcessToEnd, out process);
    }

    /// <summary>
    /// Tries the locations in order and returns the first javaw.exe that exists. javaw is the
    /// launcher that does not open a console window.
    /// </summary>
    private static string GetJavaExeFilename()
    {
      // Path to jre beside the application
      string javaPath = Path.Combine(ApplicationPath, @"jre\bin\javaw.exe");
      if (File.Exists(javaPath))
        return javaPath;

      // for public distribution - Path to public distribution jre
      javaPath = Path.GetFullPath(Path.Combine(ApplicationPath, @"..\jre\bin\javaw.exe"));
      if (File.Exists(javaPath))
        return javaPath;

      // For local testing - path to jre from source assemblies
      string devJava = Path.Combine(ApplicationPath, @"..\..\..\..\..\..\..\Talisman\Sun.Java.SDK\Assemblies\1.5.0.04\jre\bin\javaw.exe");
      devJava = Path.GetFullPath(devJava);
      if (File.Exists(devJava))
        return devJava;

      // If not found, we rely on the javaw.exe being in the path
      return "javaw.exe";
    }
    #endregion

    #region Pre/Post Engine-Run Methods
    /// <summary>
    /// Removes the engine outputs of a previous run so that their presence afterwards reflects this
    /// run only. This matters because Forerr0.tmp and Forerr1.tmp decide success in
    /// post-processing.
    /// </summary>
    private void DoEnginePreProcessing(string calculationPath)
    {
      string[] tempFilesToDelete = new string[]{"Forout.tmp", "ForoutC.tmp", "Forrpt1.tmp",
						   "Forrpt2.tmp", "Forrpt3.tmp", "Forrpt4.tmp",
						   "Forrpt5.tmp", "Forrp1.txt", "Forrp2.txt",
						   "Forrp3.txt", "Forrp4.txt", "Forrp5.txt",
						   "Forrp6.txt", "Forrp7.txt", "Forrp8.txt",
						   "Forrp9.txt", "Forrp10.txt", "Forrp11.txt",
						   "Forrp12.txt", "Forrp14.txt", "Forrp15.txt",
						   "Forrpt.tmp", "Forfrc.tmp", "Forerr.tmp",
						   "Forerr0.tmp", "Forerr1.tmp", "Null"};

      // Files that are missing are skipped.
      for (int i = 0; i < tempFilesToDelete.Length; i++)
      {
        string filename = Path.Combine(calculationPath, tempFilesToDelete[i]);
        if (File.Exists(filename))
        {
          File.Delete(filename);
        }
      }
      
      // FORAUX.LIB must be in the calculation folder before hamm.exe starts.
      GenerateAuxilaryFileInCalcDirectory(calculationPath);
    }

    /// <summary>
    /// Cleans up optional files, produces the .hut log and .rpt report, then decides the outcome.
    /// If Forerr1.tmp exists, the result is a fatal exception or Error. If Forerr0.tmp exists, it
    /// is Success. If neither exists, the run is treated as cancelled by the user.
    /// </summary>
    private HammerRunResult DoEnginePostProcessing(INumericalEngineInput engineInput, string calculationPath, string projectBaseFilename, HammerIndexToIDManager indexToIdManager, IProgressIndicator resultProgressIndicator, string inpFilename)
    {
      // The ini key defaults to on when it is missing.
      bool cleanupFiles = CheckINI("DeleteNonImportantFiles", true);
      if (cleanupFiles)
      {
        // Path.Combine returns its second argument when that argument is a full path. So the INP's
        // companion .txt file (for example "...\Model.calc\Model.txt") is deleted at its own
        // location.
        string[] filesToDelete = new string[] { "Forhyd.tmp", "Forrpt2.tmp", "Forrpt5.tmp", Path.ChangeExtension(inpFilename, ".txt") };
        for (int i = 0; i < filesToDelete.Length; i++)
        {
          string filename = Path.Combine(calculationPath, filesToDelete[i]);
          if (File.Exists(filename))
          {
            File.Delete(filename);
          }
        }
      }

      // Without an index map the engine's numbers cannot be resolved, so the files are only moved
      // into place. RenameFile replaces any existing .rpt or .hut.
      if (indexToIdManager == null)
      {
        string reportFile = Path.Combine(calculationPath, "Forrpt.tmp");
        RenameFile(reportFile, projectBaseFilename + ".rpt");
        string outputLog = Path.Combine(calculationPath, "ForOut.tmp");
        RenameFile(outputLog, projectBaseFilename + ".hut");
      }
      else
      {
        // Both tasks are registered up front, and each is then begun with a single step.
        resultProgressIndicator.AddTask(TextManager.Current["SubstituteLabelsIntoOutputLog"]);
        resultProgressIndicator.AddTask(TextManager.Current["SubstituteLabelsIntoTextReport"]);
        resultProgressIndicator.IncrementTask();
        resultProgressIndicator.BeginTask(1);

        // Both substitutions share this element-ID-to-label dictionary taken from the Label
        // field's values.
        IField idToLabelMap = DomainDataSet.FieldManager.ModelingElementField("Label", ModelingElementType.Invalid, 0);
        IHmIDToObjectDictionary verifiedIDToLabelMap = (IHmIDToObjectDictionary)idToLabelMap.GetValues();

        InsertLabelsIntoOutputLog(calculationPath, projectBaseFilename, verifiedIDToLabelMap, indexToIdManager);

        resultProgressIndicator.IncrementStep();
        resultProgressIndicator.EndTask();
        resultProgressIndicator.IncrementTask();
        resultProgressIndicator.BeginTask(1);

        InsertLabelsIntoTextReport(calculationPath, projectBaseFilename, verifiedIDToLabelMap, indexToIdManager);

        resultProgressIndicator.IncrementStep();
        resultProgressIndicator.EndTask();
      }

      string errorFilename1 = Path.Combine(calculationPath, "Forerr1.tmp");
      // ForOutC.tmp holds the engine output that the message builder reads. It is separate from
      // the ForOut.tmp log.
      string engineOutputFilename = Path.Combine(calculationPath, "ForOutC.tmp");
      
      if (File.Exists(errorFilename1))
      {
        BuildUserNotificationsFromEngineOutput(engineInput, engineOutputFilename, indexToIdManager);
        
        // The count covers every notification in the list, including those added earlier by the
        // export and the curve writer, not only those from the engine output.
        if (UserNotificationList.Count > 0)
        {
          throw new EngineFatalErrorException((IUserNotification[])UserNotificationList.ToArray(typeof(IUserNotification)));
        }
        else
        {
          return HammerRunResult.Error;
        }
      }

      string errorFilename2 = Path.Combine(calculationPath, "Forerr0.tmp");
      if (File.Exists(errorFilename2))
      {
        BuildUserNotificationsFromEngineOutput(engineInput, engineOutputFilename, indexToIdManager);
        
        return HammerRunResult.Success;
      }
      else
      {
        // Neither marker file exists, so the run is reported as a user cancel.
        throw new EngineCancelException(TextManager.Current["hcp.info.CalculationCanceledByUser"]);
      }
    }

    /// <summary>
    /// The old .rpt file is deleted even when Forrpt.tmp is missing. In that case no report remains
    /// and the method still returns true. If an exception occurs, it is traced, false is returned,
    /// and whatever was already written stays in the .rpt file.
    /// </summary>
    private bool InsertLabelsIntoTextReport(string calculationPath, string projectBaseFilename, IHmIDToObjectDictionary idToLabelMap, HammerIndexToIDManager indexToIdManager)
    {
      if (indexToIdManager == null)
        return true;
      
      string filename = Path.Combine(calculationPath, "Forrpt.tmp");
      string destinationFile = projectBaseFilename + ".rpt";
      if (File.Exists(destinationFile))
      {
        File.Delete(destinationFile);
      }
      
      if (!File.Exists(filename))
        return true;
      
      StreamReader reader = new StreamReader(filename);
      StreamWriter writer = new StreamWriter(destinationFile);
      
      try
      {
        ReplaceIndiciesWithLabels(reader, writer, idToLabelMap, indexToIdManager);
      }
      catch (Exception ex) 
      {
        TraceLibrary.WriteLine( HmTraceLevel.Warning, this, "InsertLabelsIntoTextReport", ex );
        return false;
      }
      finally
      {
        writer.Close();
        reader.Close();
      }

      return true;
    }

    /// <summary>
    /// Reads line by line and treats each pair of single quotes as a token marker. The token's
    /// first character selects how it is resolved to a label. The quotes are dropped in every case,
    /// and FixSpacing then shifts the rest of the line so that later columns stay aligned. A quote
    /// with no partner is written back together with the rest of the line unchanged. Any parse
    /// exception ends the file at that point.
    /// </summary>
    private void ReplaceIndiciesWithLabels(StreamReader reader, StreamWriter writer, IHmIDToObjectDictionary idToLabelMap, HammerIndexToIDManager indexToIdManager)
    {
      string originalString = "";
      int location = 0, newStringLength = 0, origStrLength = 0;
      
      while( reader.Peek() >= 0 )
      {
        string buf = reader.ReadLine();
        StringBuilder strBuilder = new StringBuilder();
        bool unmatchedQuote = false;
	      
        while (true)
        {
          location = buf.IndexOf("'");
          if (location < 0)
          {
            // done fixing up this buffer.
            break;
          }
          newStringLength = 0;
          origStrLength = 0;
          strBuilder.Append(buf.Substring(0, location));
          buf = buf.Substring(location + 1);
          location = buf.IndexOf("'");
          if (location< 0)
          {
            strBuilder.Append("'" + buf);
            unmatchedQuote = true;
            break;
          }
          
          originalString = buf.Substring(0, location);
          buf = buf.Substring(location + 1);
          origStrLength = originalString.Length;

          // Example: "'12:7'" becomes the label of engine pipe 12, then ":" and the label of
          // engine node 7. Only the first two colon-separated parts are used. Unlike the other
          // branches, this one adds up newStringLength.
          if (originalString.IndexOf(":") >= 0)
          {
            // pipe:node
            string[] parts = originalString.Split(':');
            int fortranID = int.Parse(parts[0], CultureInfo.InvariantCulture);
            int elementID = indexToIdManager.LookupPipeElementId(fortranID);
            if (idToLabelMap.Contains(elementID))
            {
              string label = (string)idToLabelMap[elementID];
              strBuilder.Append(label);
              newStringLength += label.Length;
            }
            else
            {
              strBuilder.Append(parts[0]);
              newStringLength += parts[0].Length;
            }
            
            // A second part containing '%' is copied verbatim instead of being looked up as a
            // node.
            if (parts[1].IndexOf("%") < 0)
            {
              // pressure protection enabled for one pipe side
              int nodeFortranID = int.Parse(parts[1], CultureInfo.InvariantCulture);
              int nodeElementID = indexToIdManager.LookupNodeElementId(nodeFortranID);
              if (idToLabelMap.Contains(nodeElementID))
              {
                string label = (string)idToLabelMap[nodeElementID];
                strBuilder.Append(":" + label);
                newStringLength += label.Length + 1;
              }
              else
              {
                strBuilder.Append(":" + parts[1]);
                newStringLength += parts[1].Length + 1;
              }
            }
            else
            {
              // no pressure protection enabled for pipe side
              strBuilder.Append(":" + parts[1]);
              newStringLength += parts[1].Length + 1;
            }
          }
          else if (originalString.StartsWith("1"))
          {
            // g:#
            bool check_valve = false;
            // Example: for "115CV" the remainder "15CV" fails int.Parse, the "CV" suffix is
            // stripped, and 15 is looked up as a pipe. The output is that pipe's label followed by
            // "CV". Without the suffix the number is looked up as a node.
            int fortranNodeIndex = GetElementIndexWithCheckValveSupport(originalString.Substring(1), out check_valve);
            int nodeElementId = -1;
            if (fortranNodeIndex >= 0)
            {
              if (!check_valve)
                nodeElementId = indexToIdManager.LookupNodeElementId(fortranNodeIndex);
              else
                nodeElementId = indexToIdManager.LookupPipeElementId(fortranNodeIndex);
            }

            // An index of -1 or an unknown element ID leaves the token text as it was, minus its
            // quotes.
            if (idToLabelMap.Contains(nodeElementId))
            {
              string label = (string)idToLabelMap[nodeElementId];
              strBuilder.Append(label);

              if (check_valve)
                strBuilder.Append("CV");

              newStringLength = label.Length + (check_valve ? 2 : 0);
            }
            else
            {
              // We don't want to mess with it, we don't know what it is
              strBuilder.Append(originalString);
              newStringLength = originalString.Length;
            }
          }
          else if (originalString.StartsWith("2"))
          {
            // pi:#
            int fortranPipeIndex = GetElementIndex(originalString.Substring(1));
            int pipeElementId = -1;
            if (fortranPipeIndex >= 0)
            {
              pipeElementId = indexToIdManager.LookupPipeElementId(fortranPipeIndex);
            }

            if (idToLabelMap.Contains(pipeElementId))
            {
              string label = (string)idToLabelMap[pipeElementId];
              strBuilder.Append(label);
              newStringLength = label.Length;
            }
            else
            {
              strBuilder.Append(originalString);
              newStringLength = originalString.Length;
            }
          }
          else if (originalString.StartsWith("3"))
          {
            // pu:#
            int fortranPumpIndex = GetElementIndex(originalString.Substring(1));
            int pumpElementId = -1;
            if (fortranPumpIndex >= 0)
            {
              // Pump tokens are resolved through the path lookup, not through the node or pipe
              // lookup.
              pumpElementId = indexToIdManager.LookupPathElementId(fortranPumpIndex);
            }

            if (idToLabelMap.Contains(pumpElementId))
            {
              string label = (string)idToLabelMap[pumpElementId];
              strBuilder.Append(label);
              newStringLength = label.Length;
            }
            else
            {
              // We don't want to mess with it, we don't know what it is
              strBuilder.Append(originalString);
              newStringLength = originalString.Length;
            }
          }
          else if (originalString.StartsWith("4"))
          {
            // pressure bc
            originalString = originalString.Substring(1);
            // Copied unchanged except for the quotes, so FixSpacing adds two spaces to make up for
            // them.
            strBuilder.Append("4" + originalString);
            newStringLength = originalString.Length + 1;
          }
          else if (originalString.StartsWith("5"))
          { 
            // tank pressure sample
            strBuilder.Append(originalString);
            newStringLength = originalString.Length;
          }
          else
          {
            strBuilder.Append(originalString);
            newStringLength = originalString.Length;
          }

          // The old width is the token's inner length. FixSpacing adds 2 to that for the removed
          // quotes.
          buf = FixSpacing(buf, origStrLength, newStringLength);
        }

        // After an unmatched quote, the rest of the line has already been appended.
        if (!unmatchedQuote)
          strBuilder.Append(buf);
        writer.WriteLine(strBuilder.ToString());
      }
    }

    /// <summary>
    /// Accepts a trailing "CV" but discards the check-valve flag.
    /// </summary>
    private int GetElementIndex(string stringIndex)
    {
      bool isCheckValve;
      return GetElementIndexWithCheckValveSupport(stringIndex, out isCheckValve);
    }

    /// <summary>
    /// Returns the parsed index, or -1 for null, overflow or any text that is not an integer.
    /// Stripping "CV" recurses through GetElementIndex, so "5CVCV" also gives 5, with isCheckValve
    /// true from the first strip.
    /// </summary>
    private int GetElementIndexWithCheckValveSupport(string stringIndex, out bool isCheckValve)
    {
      isCheckValve = false;
      try
      {
        return int.Parse(stringIndex, CultureInfo.InvariantCulture);
      }
      catch (FormatException)
      {
        if (stringIndex.EndsWith("CV"))
        {
          isCheckValve = true;
          return GetElementIndex(stringIndex.Substring(0, stringIndex.Length - 2));
        }

        return -1;
      }
      catch (Exception)
      {
        return -1;
      }
    }

    /// <summary>
    /// Example: "'215'" (5 characters) replaced by "P-1" (3 characters) gives spaceDiff = 3 - 5 =
    /// -2, so two spaces are prepended. A 10-character label gives +5, so up to five leading spaces
    /// are removed, stopping at the first non-space.
    /// </summary>
    private string FixSpacing(string buf, int origStrLength, int strLength)
    {
      // fix spacing
      int spaceDiff = strLength - (origStrLength + 2);
	    if (spaceDiff <= 0)
	    {
        for (int i = 0; i < Math.Abs(spaceDiff); i++)
		    {
			    buf = " " + buf;
		    }
        return buf;
	    }
	    else
	    {
		    for (int i = 0; i < spaceDiff; i++)
		    {
			    if (!buf.StartsWith(" "))
			    {
				    break;
			    }
			    buf = buf.Substring(1);
		    }
        
        return buf;
	    }
    }

    /// <summary>
    /// Same procedure as the text report, but the source is ForOut.tmp and the result is the .hut
    /// file.
    /// </summary>
    private bool InsertLabelsIntoOutputLog(string calculationPath, string projectBaseFilename, IHmIDToObjectDictionary idToLabelMap, HammerIndexToIDManager indexToIdManager)
    {
      if (indexToIdManager == null)
        return true;
      
      string filename = Path.Combine(calculationPath, "ForOut.tmp");
      string destinationFile = projectBaseFilename + ".hut";
      if (File.Exists(destinationFile))
      {
        File.Delete(destinationFile);
      }

      if (!File.Exists(filename))
        return true;
      
      StreamReader reader = new StreamReader(filename);
      StreamWriter writer = new StreamWriter(destinationFile);

      try
      {
        ReplaceIndiciesWithLabels(reader, writer, idToLabelMap, indexToIdManager);
      }
      catch (Exception ex) 
      {
        TraceLibrary.WriteLine( HmTraceLevel.Warning, this, "InsertLabelsIntoOutputLog", ex );
        return false;
      }
      finally
      {
        writer.Close();
        reader.Close();
      }

      return true;
    }

    /// <summary>
    /// Writes FORAUX.LIB from the four-quadrant curve data loaded from the application folder. The
    /// writer's notifications join the shared list and count toward the fatal-error check.
    /// </summary>
    private void GenerateAuxilaryFileInCalcDirectory(string calculationPath)
    {
      string tempTraceFilename = Path.Combine(calculationPath, "FORAUX.LIB");
      FileLibrary.SetReadWriteSafely(tempTraceFilename);

      ArrayList curves1 = null, curves2 = null;
      QuadrantCurveTextFileReader curve4QReader = new QuadrantCurveTextFileReader();
      curve4QReader.LoadQuadrantCurveData(ApplicationPath, out curves1, out curves2, true);

      QuadrantCurveWriter writer = new QuadrantCurveWriter();
      writer.Generate4QuadrantCurveFile(tempTraceFilename, curves1, curves2);

      UserNotificationList.AddRange(writer.UserNotificationList);
    }

    /// <summary>
    /// Parses the engine output file into notifications, using the index map (which may be null)
    /// and the current unit system, and appends them to the shared list.
    /// </summary>
    private void BuildUserNotificationsFromEngineOutput(INumericalEngineInput engineInput, string errCodeFilename, HammerIndexToIDManager indexToIdManager)
    {
      HammerMessageBuilder messageBuilder = new HammerMessageBuilder(DomainDataSet, indexToIdManager, CurrentUnitSystemType);

      messageBuilder.BuildUserNotificationsFromEngineOutput(engineInput, errCodeFilename, UserNotificationList);
    }
    #endregion

    #region General
    /// <summary>
    /// The destination is deleted even when the source is missing, so afterwards no file exists
    /// under newFilename.
    /// </summary>
    private void RenameFile(string existingFilename, string newFilename)
    {
      if (File.Exists(newFilename))
        File.Delete(newFilename);

      if (File.Exists(existingFilename))
        File.Move(existingFilename, newFilename);
    }

    /// <summary>
    /// Returns false when report times are set to last-time-step values; otherwise it returns the
    /// scenario's animation option. Both casts assume these field types.
    /// </summary>
    private bool ShouldGenerateAnimationData(IDomainDataSet dataSet, int scenarioID)
    {
      ICalculationOptionsManager calcOptionsManager = dataSet.ScenarioManager.CalculationOptionsManager("HammerNumericalEngine");
      IScenario scenarioToUse = (IScenario)dataSet.ScenarioManager.Element(scenarioID);
      int optionsID = scenarioToUse.CalculationOptionsID("HammerNumericalEngine");
      IField field = calcOptionsManager.CalculationOptionsField("ReportTimes");
      if ((HammerReportTimesEnum)field.GetValue(optionsID) == HammerReportTimesEnum.LastTimeStepValues)
      {
        return false;
      }

      IField field2 = calcOptionsManager.CalculationOptionsField("HammerNumericalEngine_GenerateAnimationData");
      return (bool)field2.GetValue(optionsID);
    }

    /// <summary>
    /// Any nonzero ini value means true. If the read throws, the exception is traced and the
    /// default is kept.
    /// </summary>
    private bool CheckINI(string key, bool defaultValue)
    {
      int defaultInt = defaultValue ? 1 : 0;
      uint result = (uint)defaultInt;
      
      try
      {
        result = Kernel32Dll.GetPrivateProfileInt("HAMMER", key, defaultInt,
          Path.Combine(ApplicationPath, "syrofen.ini"));
      }
      catch (Exception ex)
      {
        TraceLibrary.WriteLine( HmTraceLevel.Warning, this, "CheckINI", ex );
      }

      return result != 0;
    }

    /// <summary>
    /// Failures are only traced, so the viewer still launches.
    /// </summary>
    private static void DeleteNotificationFile(string filename)
    {
      if (File.Exists(filename))
      {
        try
        {
          File.Delete(filename);
        }
        catch (Exception ex)
        {
          TraceLibrary.WriteLine(HmTraceLevel.Warning, typeof(HammerEngineWrapper), "DeleteNotificationFile", ex);
        }
      }
    }

    /// <summary>
    /// Placed in the .hof file's folder, where OpenJavaViewer waits for it.
    /// </summary>
    private static string GetNoticationFilename(string path)
    {
      return Path.Combine(path, @"TransientViewerNotification.dat");
    }
    #endregion

    #region Private Properties
    private static string ApplicationPath
    {
      get { return ApplicationLibrary.ApplicationRuntimePath; }
    }

    private string AppTrademarkedLabel
    {
      get { return m_AppTrademarkedLabel; }
    }

    private IDomainDataSet DomainDataSet
    {
      get { return m_DomainDataSet; }
    }

    private UnitType CurrentUnitSystemType
    {
      get
      {
        // Any system other than US customary is treated as SI.
        return m_HammerUnitManager.CurrentSystem == HammerUnitSystem.UnitsOfUSCustomary
          ? UnitType.USCustomaryUnits
          : UnitType.SIUnits;
      }
    }
    #endregion

    #region Private variables
    string m_AppTrademarkedLabel;
    ArrayList m_UserNofiticationList;
    IDomainDataSet m_DomainDataSet;
    HammerUnitManager m_HammerUnitManager;
    bool m_UseJavaHOFCreator;
    /// <summary>
    /// Starts as a default TimestepInfo and is replaced by each call to CreateHammerINPFile.
    /// </summary>
    TimestepInfo m_TimestepInfo = new TimestepInfo();
    private bool m_ValidateOnly;
    #endregion

  }
}
