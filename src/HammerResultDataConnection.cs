/*
 * Tracks transient result files for each scenario of a domain data set and hands out readers for
 * them. Result file names come from the data source's connection string, the data set ID, the
 * scenario ID and an extension for each result file type. A hashtable keyed by scenario ID holds
 * one binary reader per scenario. GetOutputReader fills it lazily, Open opens the reader on the
 * hmr file, and Close or Deactivate dispose the reader and remove it. Record brokers are created
 * by record type name and read through these readers.
 */
using System;
using System.Collections;
using System.IO;
using System.Diagnostics;
using System.Globalization;

using Syrofen.Calculations.Hammer.ResultReader;
using Syrofen.Domain;
using Syrofen.Domain.ModelingObjects;
using Syrofen.Domain.ModelingObjects.Water;
using Syrofen.Framework.Manager;
using Syrofen.Support.Library;
using Syrofen.Support.Support;
using Syrofen.Support.User;

namespace Syrofen.Calculations.Hammer.Domain
{
    public class HammerResultDataConnection : ResultDataConnectionBase
    {

        #region Properties
        /// <summary>
        /// Holds the notifications from the last run passed in through SetUserNotifications; it is
        /// not kept per scenario.
        /// </summary>
        private System.Collections.ArrayList m_UserNotificationList;

        /// <summary>
        /// Maps scenario ID to HammerBinaryResultFileReader; reached only through OutputReaders,
        /// which creates it on first use.
        /// </summary>
        private IDictionary m_OutputReaders = null;
        #endregion

        #region Constructors

        /// Class constructor
        public HammerResultDataConnection(IDomainDataSet domainDataSet, INumericalEngine numericalEngine):
            base(domainDataSet, numericalEngine) { }

        #endregion

        #region Overrides

        public override IUserNotification[] GetRunUserNotificationsSummary(int scenarioID)
        {
            // Null until a run has set notifications, so callers get an empty array rather than
            // null; the scenarioID argument is not used.
            if (m_UserNotificationList == null)
                return new IUserNotification[0];
            
            return (IUserNotification[])m_UserNotificationList.ToArray(typeof(IUserNotification));
        }

        public override double[] TimeStepsInSeconds(int scenarioID)
        {
            // Gives a one-element array holding 0.0 for every scenario.
            return new double[1];
        }

        #endregion

        #region Public methods

        public void SetUserNotifications(System.Collections.ArrayList userNotificationList)
        {
            m_UserNotificationList = userNotificationList;
        }

        public override void Open(int scenarioID)
        {
            // IsActive is true as soon as a reader entry exists, including one created by
            // GetOutputReader without opening a file, so callers must test IsActive before calling
            // Open.
            if(IsActive(scenarioID))
                throw new ApplicationException("This connection is already active! Use IsActive to check before calling Open.");
            try
            {
                string hammerResultFileName = GetHammerResultFileName(scenarioID, HammerResultFileType.Hammer);
                
                // A missing result file is not an error: Open returns without creating a reader,
                // and the scenario stays inactive.
                if(!File.Exists(hammerResultFileName))
                    return;

                HammerBinaryResultFileReader outputReader = this.GetOutputReader(scenarioID);

                // The reader is registered in the table before opening is tried, so on failure the
                // catch block calls Close to remove it again.
                if(outputReader.Open(hammerResultFileName) == false)
                    throw new ApplicationException(TextManager.Current["hch.UnableToOpenHammerResults"]);
		    }
            catch(Exception e)
            {
                Close(scenarioID);
                throw e;
            }
        }

        public override void Close(int scenarioID)
        {
            // The as-cast turns a missing entry into null, so Close does nothing for a scenario
            // that has no reader.
            HammerBinaryResultFileReader outputReader = OutputReaders[scenarioID] as HammerBinaryResultFileReader;
            if (outputReader != null)
            {
                outputReader.Close();
                outputReader.Dispose();
                // Removing the entry is what makes IsActive false again and lets Open run for this
                // scenario.
                OutputReaders.Remove(scenarioID);
            }
        }

        public override void Deactivate(int scenarioID)
        {
            try
            {
                // The reader is closed and removed before its hmr file is deleted; any exception
                // is traced rather than thrown.
                Close(scenarioID);

                string hammerResultFileName = GetHammerResultFileName(scenarioID, HammerResultFileType.Hammer);
                if(File.Exists(hammerResultFileName))
                    File.Delete(hammerResultFileName);
            }
            catch(Exception e)
            {
                TraceLibrary.WriteLine(HmTraceLevel.Error, this, "Deactivate", e);
            }
        }

        public override bool HasResults(int scenarioID)
        {
            // A cached reader counts as results even if no file was opened; otherwise the
            // existence of the hmr file decides.
            if(!OutputReaders.Contains(scenarioID))
            {
                string hammerResultFileName = GetHammerResultFileName(scenarioID, HammerResultFileType.Hammer);
                return File.Exists(hammerResultFileName);
            }
            else
                return true;
        }

        public override bool IsActive(int scenarioID)
        {
            return (OutputReaders[scenarioID] != null);
        }

        public Process OpenJavaViewer(int scenarioID, 
            string projectNameForViewerTitle,
            NumericPresentationManager npm)
        {
            // Only the existence of the hof file is checked here; opening it is left to
            // HammerEngineWrapper.
            string javaResultFileName = GetHammerResultFileName(scenarioID, HammerResultFileType.JavaResults);
            
            if (!File.Exists(javaResultFileName))
            {
                throw new FileNotFoundException();
            }
            
            return HammerEngineWrapper.OpenJavaViewer(javaResultFileName, projectNameForViewerTitle, npm);
        }

        public override string[] ResultPathAndFileNamesFor(string databasePathAndFileName)
        {
            HmIDCollection resultConnectionIDs = ResultConnectionIDs();

            string[] allFilesFound = new string[0];

            // For each scenario that has a result connection, looks for its hof, hmr, rpt and hut
            // files.
            for(int index = 0; index < resultConnectionIDs.Count; index++)
            {
                int scenarioID = resultConnectionIDs[index];

                string[] resultFileTypeNames = {"hof", "hmr", "rpt", "hut"};

                foreach(string resultFileTypeName in resultFileTypeNames)
                {
                    // withWildCard is false, so the pattern is the exact file name and each search
                    // returns that file only if it exists.
                    string fileNameWildCard = GetFileName(databasePathAndFileName, GetConnectionType(this.DomainDataSet), this.DomainDataSet.Id, scenarioID, resultFileTypeName, false);

                    string[] filesFound = Directory.GetFiles(Path.GetDirectoryName(fileNameWildCard), Path.GetFileName(fileNameWildCard));

                    allFilesFound = ArrayLibrary.Combine(allFilesFound, filesFound);
                }
            }

            return allFilesFound;
        }

        public string GetHammerResultFileName(int scenarioID, HammerResultFileType fileType)
        {
            // The project file name is the raw connection string of the data source.
            string projectFileName = GetProjectFileName(DomainDataSet);

            string extension = null;
            switch (fileType)
            {
                case HammerResultFileType.JavaResults:
                    extension = "hof";
                    break;
                case HammerResultFileType.Hammer:
                    extension = "hmr";
                    break;
                case HammerResultFileType.Report:
                    extension = "rpt";
                    break;
                case HammerResultFileType.WaterGemsResults:
                    extension = "hut";
                    break;
            }

            // Unmapped file types give an empty string rather than throwing.
            if (extension != null)
            {
                return GetFileName(projectFileName, GetConnectionType(DomainDataSet), DomainDataSet.Id, scenarioID, extension, false);
            }
            else
            {
                return String.Empty;
            }
        }

        public HammerBinaryResultFileReader GetOutputReader(int scenarioID)
        {
            // Creates an unopened reader on first request, which also makes IsActive true for the
            // scenario until Close removes it.
            if(OutputReaders[scenarioID] == null)
                OutputReaders[scenarioID] = new HammerBinaryResultFileReader();

            return (HammerBinaryResultFileReader)OutputReaders[scenarioID];
        }       
        #endregion

        #region Protected methods

        protected override IResultRecordDataBroker NewResultRecordDataBroker(string resultRecordTypeName)
        {
            // HammerPipeResults gets the same broker type as NewStandardResultRecordDataBroker;
            // any record type name not listed here throws.
            if (resultRecordTypeName.Equals("HammerPipeResults"))
            {
                return new HammerStandardResultRecordDataBroker(this);
            }
            else if (resultRecordTypeName.Equals("HammerNodeResults"))
            {
                return new HammerNodeResultRecordDataBroker(this);
            }
            else if (resultRecordTypeName.Equals("HammerPumpResults"))
            {
                return new HammerPumpResultRecordDataBroker(this);
            }
            else if (resultRecordTypeName.Equals("HammerTurbineResults"))
            {
                return new HammerTurbineResultRecordDataBroker(this);
            }
            else if (resultRecordTypeName.Equals("HammerHydroTankResults"))
            {
                return new HammerHydroTankResultRecordDataBroker(this);
            }
            else if (resultRecordTypeName.Equals("HmiScenarioResultRecord"))
            {
                return new HammerScenarioResultRecordDataBroker(this);
            }
            else
            {
                throw new ApplicationException("HammerResultDataConnection: Unknown ResultRecordDataBroker");
            }
        }

        protected override IResultRecordDataBroker NewStandardResultRecordDataBroker()
        {
            return new HammerStandardResultRecordDataBroker(this);
        }

        #endregion

        #region Private methods
        private static string GetFileName(string databasePathAndFileName, ConnectionType connectionType, int domainDataSetID, int scenarioID, string extension, bool withWildCard)
        {
            // Only SqlServer connections pass the path through the helper; other connection types
            // keep it as given, extension included.
            databasePathAndFileName = GetDatabasePathWithNoExtension(databasePathAndFileName, connectionType);

            // Invariant culture keeps names independent of the user's locale. Example,
            // non-SqlServer: path C:\Models\Net.db, data set 3, scenario 12 and extension hmr give
            // C:\Models\Net.db_3_12.hmr, or C:\Models\Net.db_3_*.hmr with the wildcard.
            string[] parameters = new string[4] {databasePathAndFileName, domainDataSetID.ToString(CultureInfo.InvariantCulture), scenarioID.ToString(CultureInfo.InvariantCulture), extension};
            
            if(withWildCard)
                return String.Format(CultureInfo.InvariantCulture, "{0}_{1}_*.{3}", parameters);
            else
                return String.Format(CultureInfo.InvariantCulture, "{0}_{1}_{2}.{3}", parameters);
        }
        private static string GetDatabasePathWithNoExtension(string databasePathAndFileName, ConnectionType connType)
        {
            if (connType == ConnectionType.SqlServer)
            {
                return ConnectionPropertyHelper.GetFileNameWithNoDatabaseExtension(databasePathAndFileName, connType);
            }
            else
            {
                return databasePathAndFileName;
            }

        }
        private static ConnectionType GetConnectionType(IDomainDataSet domainDataSet)
        {
            IDataSourceConnection dataSourceconnection = domainDataSet.DomainDataSetManager.DataSource;

            return (ConnectionType)dataSourceconnection.GetConnectionProperty(ConnectionProperty.ConnectionType);
        }

        private static string GetProjectFileName(IDomainDataSet domainDataSet)
        {
            IDataSourceConnection dataSourceconnection = domainDataSet.DomainDataSetManager.DataSource;

            return (string)dataSourceconnection.GetConnectionProperty(ConnectionProperty.ConnectionString);
        }

        private IDictionary OutputReaders
        {
            get
            {
                // Created lazily so every member can use the table without a null check.
                if (m_OutputReaders == null)
                    m_OutputReaders = new Hashtable();

                return m_OutputReaders;
            }
        }

        #endregion

    }
}
