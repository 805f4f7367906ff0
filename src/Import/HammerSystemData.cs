/*
 * Holds the system-wide options of a Hammer data file, most tagged in their summaries with the
 * c3cc code they come from: consistency and friction settings, time steps, run duration, reporting
 * choices, fluid properties, force options and coordinate factors. Most values are plain get/set
 * properties written by a loader, and several fields carry non-zero defaults that stand when the
 * file gives nothing. The user time-step options have getters only and are filled by
 * SetUserTimeStepOptions, which parses one space-separated string. The steady-state friction
 * method is write-only and is read back only through GetWTRGFrictionMethod, which maps it onto
 * EpaNetEngine_FrictionMethodEnum.
 */
using System;
using System.Collections;
using System.Globalization;
using WTRG = Syrofen.Calculations.Hammer.Domain;
using Syrofen.Idaho.HAMMER.Integration;
using Syrofen.Support.Library;

namespace Syrofen.Calculations.Hammer.Domain.Import
{
	/// <summary>
	/// Loads a c3cc1 block as HammerSystemData.
	/// </summary>
	public class HammerSystemData
	{
		#region Fields (51) 

		/// <summary>
		/// Defaults to Darcy-Weisbach, so GetWTRGFrictionMethod returns Darcy_Weisbach when the
		/// SteadyStateFrictionMethod setter is never called.
		/// </summary>
		private HammerFrictionMethod m_SteadyStateFrictionMethod = HammerFrictionMethod.DarcyWeisbach;
		private float m_InitFlowConsistency;
		private float m_InitHeadConsistency;
		private float m_Criterion;
		private float m_DecrementElevation;
		private bool m_EnableTextReports;
		private WTRG.ShowExtremeHeadsAfterEnum m_ShowExtremeHeadsAfter;
		/// <summary>
		/// Defaults to 1 rather than 0, unlike the other float options, which start at 0.
		/// </summary>
		private float m_SpecificGravity = 1f;
		private float m_ReportHistoriesAfter;
		private bool m_ExtendedCAV;
		private WTRG.TransientFrictionMethodEnum m_TransientFrictionMethod;
		/// <summary>
		/// The defaults of 0.00001 for accuracy and 100 for trials stand when the file sets no
		/// steady-state limits.
		/// </summary>
		private double m_SteadyStateAccuracy = 0.00001;
		private int m_SteadyStateTrials = 100;
		private float m_FirstTimeStep;
		private float m_LastTimeStep;
		private float m_KinematicViscosity;
		private string m_HydrographFile;
		private string m_Title;
		private int m_Precision;
		private int m_RunDuration;
		/// <summary>
		/// Backs the RunDurationType property despite its field name.
		/// </summary>
		private WTRG.RunDurationTypeEnum m_DurationTimeStep;
		/// <summary>
		/// Starts at AdjustOnlyIfNecessary, the same value that a zero in the fourth token of
		/// SetUserTimeStepOptions sets.
		/// </summary>
		private WTRG.TimestepAdjustmentAttribute m_TimeStepAdjustmentAttribute = WTRG.TimestepAdjustmentAttribute.AdjustOnlyIfNecessary;
		private float m_WaveVelocity;
		private bool m_PrintOutputLog;
		private WTRG.HammerReportPointsEnum m_ReportPointType;
		private WTRG.HammerReportTimesEnum m_ReportTimeType;
		private int m_ReportTimePeriod;
		private float m_VapourPressure;
		private bool m_PrintOpeningClosingPocketsInLog;
		private WTRG.ReportPointHistoryTypeEnum m_PrintPointHistoriesType;
		private int m_TruncateType;
		private float m_NormalizedSpecificGravity;
		private float m_OutputSpecificGravity;
		private float m_PipeScale;
		private int m_AdjustmentType;
		private bool m_SteadyStatePumpCurvesLinear;
		/// <summary>
		/// Stays 75 until SetUserTimeStepOptions succeeds; that method stores 50 instead when its
		/// fifth token is "?".
		/// </summary>
		private double m_MaxAdjustment = 75.0;
		/// <summary>
		/// The path, path-name, report-point and report-time collections start empty rather than
		/// null, so they can be enumerated when the file has none. Their setters swap in a
		/// different object, so a reference taken earlier keeps pointing at the old collection.
		/// </summary>
		private IDictionary m_PathNameToPathPipeArray = new Hashtable();
		private IList m_PathNames = new ArrayList();
		private float m_XCoordinateConverFactor;
		private float m_YCoordinateConverFactor;
		private IList m_ReportPointsList = new ArrayList();
		private IDictionary m_ReportTimeToNullMap = new Hashtable();
		private bool m_ExcludeForceWeight;
		private bool m_ExcludeForceOperatingPressure;
		private float m_FrceOperatingPressure;
		private bool m_TansposeYandZ;
		private int m_CompositeNodeReportType;
		/// <summary>
		/// Written only by SetUserTimeStepOptions, together with the user time step, the maximum
		/// adjustment, the adjustment type and the adjustment attribute.
		/// </summary>
		private bool m_UseUserDefinedTimeStep;
		private double m_UserDefinedTimeStep;
		private WTRG.TimestepAdjustmentType m_TimeStepAdjustmentType;

		#endregion Fields 

		#region Constructors (1) 

      public HammerSystemData()
      {
      }

		#endregion Constructors 

		#region Properties (51) 

      public IDictionary Paths
      {
         get
         {
            return m_PathNameToPathPipeArray;
         }
         set
         {
            m_PathNameToPathPipeArray = value;
         }
      }

      public IList PathNames
      {
         get
         {
            return m_PathNames;
         }
         set
         {
            m_PathNames = value;
         }
      }

		/// <summary>
		/// c3cc1
		/// </summary>
      public float InitFlowConsistency
      {
         get
         {
            return m_InitFlowConsistency;
         }
         set
         {
            m_InitFlowConsistency = value;
         }
      }

		/// <summary>
		/// c3cc2
		/// </summary>
      public float InitHeadConsistency
      {
         get
         {
            return m_InitHeadConsistency;
         }
         set
         {
            m_InitHeadConsistency = value;
         }
      }

		/// <summary>
		/// c3cc3
		/// </summary>
      public float FrictionCriterion
      {
         get
         {
            return m_Criterion;
         }
         set
         {
            m_Criterion = value;
         }
      }

		/// <summary>
		/// c3cc7
		/// </summary>
      public float DecrementElevation
      {
         get
         {
            return m_DecrementElevation;
         }
         set
         {
            m_DecrementElevation = value;
         }
      }

		/// <summary>
		/// c3cc11
		/// </summary>
      public bool EnableTextReports
      {
         get
         {
            return m_EnableTextReports;
         }
         set
         {
            m_EnableTextReports = value;
         }
      }

		/// <summary>
		/// c3cc13
		/// </summary>
      public WTRG.ShowExtremeHeadsAfterEnum ShowExtremeHeadsAfter
      {
         get
         {
            return m_ShowExtremeHeadsAfter;
         }
         set
         {
            m_ShowExtremeHeadsAfter = value;
         }
      }

		/// <summary>
		/// c3cc16
		/// </summary>
      public float ReportHistoriesAfter
      {
         get
         {
            return m_ReportHistoriesAfter;
         }
         set
         {
            m_ReportHistoriesAfter = value;
         }
      }

		/// <summary>
		/// c3cc28
		/// </summary>
      public bool ExtendedCAV
      {
         get
         {
            return m_ExtendedCAV;
         }
         set
         {
            m_ExtendedCAV = value;
         }
      }

		/// <summary>
		/// c3cc31
		/// </summary>
      public WTRG.TransientFrictionMethodEnum TransientFrictionMethod
      {
         get
         {
            return m_TransientFrictionMethod;
         }
         set
         {
            m_TransientFrictionMethod = value;
         }
      }

		/// <summary>
		/// c3cc34
		/// </summary>
      public float FirstTimeStep
      {
         get
         {
            return m_FirstTimeStep;
         }
         set
         {
            m_FirstTimeStep = value;
         }
      }

		/// <summary>
		/// c3cc35
		/// </summary>
      public float LastTimeStep
      {
         get
         {
            return m_LastTimeStep;
         }
         set
         {
            m_LastTimeStep = value;
         }
      }

      public float KinematicViscosity
      {
         get
         {
            return m_KinematicViscosity;
         }
         set
         {
            m_KinematicViscosity = value;
         }
      }

		/// <summary>
		/// c3cc40
		/// </summary>
      public string HydrographFile
      {
         get
         {
            return m_HydrographFile;
         }
         set
         {
            m_HydrographFile = value;
         }
      }

		/// <summary>
		/// c3cc43
		/// </summary>
      public string Title
      {
         get
         {
            return m_Title;
         }
         set
         {
            m_Title = value;
         }
      }

		/// <summary>
		/// c3cc49
		/// </summary>
      public int Precision
      {
         get
         {
            return m_Precision;
         }
         set
         {
            m_Precision = value;
         }
      }

		/// <summary>
		/// c3cc50
		/// </summary>
      public int RunDuration
      {
         get
         {
            return m_RunDuration;
         }
         set
         {
            m_RunDuration = value;
         }
      }

      public float SpecificGravity
      {
         get
         {
            return m_SpecificGravity;
         }
         set
         {
            m_SpecificGravity = value;
         }
      }

		/// <summary>
		/// c3cc51
		/// </summary>
      public WTRG.RunDurationTypeEnum RunDurationType
      {
         get
         {
            return m_DurationTimeStep;
         }
         set
         {
            m_DurationTimeStep = value;
         }
      }

		/// <summary>
		/// c3cc52
		/// </summary>
      public float WaveVelocity
      {
         get
         {
            return m_WaveVelocity;
         }
         set
         {
            m_WaveVelocity = value;
         }
      }

		/// <summary>
		/// c3cc69
		/// </summary>
      public bool PrintOutputLog
      {
         get
         {
            return m_PrintOutputLog;
         }
         set
         {
            m_PrintOutputLog = value;
         }
      }

		/// <summary>
		/// c3cc70
		/// </summary>
      public WTRG.HammerReportPointsEnum ReportPointType
      {
         get
         {
            return m_ReportPointType;
         }
         set
         {
            m_ReportPointType = value;
         }
      }

		/// <summary>
		/// c3cc71
		/// </summary>
      public WTRG.HammerReportTimesEnum ReportTimeType
      {
         get
         {
            return m_ReportTimeType;
         }
         set
         {
            m_ReportTimeType = value;
         }
      }

		/// <summary>
		/// c3cc72
		/// </summary>
      public int ReportTimePeriod
      {
         get
         {
            return m_ReportTimePeriod;
         }
         set
         {
            m_ReportTimePeriod = value;
         }
      }

		/// <summary>
		/// c3cc86
		/// </summary>
      public float VapourPressure
      {
         get
         {
            return m_VapourPressure;
         }
         set
         {
            m_VapourPressure = value;
         }
      }

		/// <summary>
		/// c3cc80
		/// </summary>
      public bool PrintOpeningClosingPocketsInLog
      {
         get
         {
            return m_PrintOpeningClosingPocketsInLog;
         }
         set
         {
            m_PrintOpeningClosingPocketsInLog = value;
         }
      }

		/// <summary>
		/// c3cc90
		/// </summary>
      public WTRG.ReportPointHistoryTypeEnum PrintPointHistoriesType
      {
         get
         {
            return m_PrintPointHistoriesType;
         }
         set
         {
            m_PrintPointHistoriesType = value;
         }
      }

		/// <summary>
		/// c3cc91
		/// </summary>
      public int TruncateType
      {
         get
         {
            return m_TruncateType;
         }
         set
         {
            m_TruncateType = value;
         }
      }

		/// <summary>
		/// c3cc125
		/// </summary>
      public float NormalizedSpecificGravity
      {
         get
         {
            return m_NormalizedSpecificGravity;
         }
         set
         {
            m_NormalizedSpecificGravity = value;
         }
      }

		/// <summary>
		/// c3cc126
		/// </summary>
      public float OutputSpecificGravity
      {
         get
         {
            return m_OutputSpecificGravity;
         }
         set
         {
            m_OutputSpecificGravity = value;
         }
      }

		/// <summary>
		/// c3cc151
		/// </summary>
      public float PipeScale
      {
         get
         {
            return m_PipeScale;
         }
         set
         {
            m_PipeScale = value;
         }
      }

		/// <summary>
		/// c3cc152
		/// </summary>
      public int AdjustmentType
      {
         get
         {
            return m_AdjustmentType;
         }
         set
         {
            m_AdjustmentType = value;
         }
      }

		/// <summary>
		/// c3cc153
		/// </summary>
      public bool SteadyStatePumpCurvesLinear
      {
         get
         {
            return m_SteadyStatePumpCurvesLinear;
         }
         set
         {
            m_SteadyStatePumpCurvesLinear = value;
         }
      }

		/// <summary>
		/// c3cc156
		/// </summary>
      public double SteadyStateAccuracy
      {
         get
         {
            return m_SteadyStateAccuracy;
         }
         set
         {
            m_SteadyStateAccuracy = value;
         }
      }

		/// <summary>
		/// c3cc157
		/// </summary>
      public int SteadyStateTrials
      {
         get
         {
            return m_SteadyStateTrials;
         }
         set
         {
            m_SteadyStateTrials = value;
         }
      }

		/// <summary>
		/// c3cc158
		/// </summary>
      public HammerFrictionMethod SteadyStateFrictionMethod
      {
         // Write-only: the stored value is read back only as the mapped enum that
         // GetWTRGFrictionMethod returns.
         set
         {
            m_SteadyStateFrictionMethod = value;
         }
      }

		/// <summary>
		/// c3cc169
		/// </summary>
      public float XCoordinateConverFactor
      {
         get
         {
            return m_XCoordinateConverFactor;
         }
         set
         {
            m_XCoordinateConverFactor = value;
         }
      }

		/// <summary>
		/// c3cc170
		/// </summary>
      public float YCoordinateConverFactor
      {
         get
         {
            return m_YCoordinateConverFactor;
         }
         set
         {
            m_YCoordinateConverFactor = value;
         }
      }

		/// <summary>
		/// c3cc173
		/// </summary>
      public bool ExcludeForceWeight
      {
         get
         {
            return m_ExcludeForceWeight;
         }
         set
         {
            m_ExcludeForceWeight = value;
         }
      }

		/// <summary>
		/// c3cc174
		/// </summary>
      public bool ExcludeForceOperatingPressure
      {
         get
         {
            return m_ExcludeForceOperatingPressure;
         }
         set
         {
            m_ExcludeForceOperatingPressure = value;
         }
      }

		/// <summary>
		/// c3cc175
		/// </summary>
      public float FrceOperatingPressure
      {
         get
         {
            return m_FrceOperatingPressure;
         }
         set
         {
            m_FrceOperatingPressure = value;
         }
      }

		/// <summary>
		/// c3cc176
		/// </summary>
      public bool TansposeYandZ
      {
         get
         {
            return m_TansposeYandZ;
         }
         set
         {
            m_TansposeYandZ = value;
         }
      }

		/// <summary>
		/// c3cc195
		/// </summary>
      public int CompositeNodeReportType
      {
         get
         {
            return m_CompositeNodeReportType;
         }
         set
         {
            m_CompositeNodeReportType = value;
         }
      }

		/// <summary>
		/// c3cc196
		/// </summary>
      public bool UseUserDefinedTimeStep
      {
         // No setter: false until SetUserTimeStepOptions parses a non-zero second token.
         get
         {
            return m_UseUserDefinedTimeStep;
         }
      }

		/// <summary>
		/// c3cc197
		/// </summary>
      public double UserDefinedTimeStep
      {
         // 0 unless SetUserTimeStepOptions ran with a non-zero second token; a later call whose
         // flag token is zero resets it to 0.
         get
         {
            return m_UserDefinedTimeStep;
         }
      }

		/// <summary>
		/// c3cc198
		/// </summary>
      public double MaxAdjustmentValue
      {
         get
         {
            return m_MaxAdjustment;
         }
      }

		/// <summary>
		/// c3cc199
		/// </summary>
      public WTRG.TimestepAdjustmentAttribute TimestepAdjustmentAttribute
      {
         // Changes only through the fourth token of SetUserTimeStepOptions; otherwise it keeps the
         // field's AdjustOnlyIfNecessary default.
         get
         {
            return m_TimeStepAdjustmentAttribute;
         }
      }

		/// <summary>
		/// c3cc200
		/// </summary>
      public WTRG.TimestepAdjustmentType TimestepAdjustmentType
      {
         // Keeps the enum's zero value until SetUserTimeStepOptions reads a sixth token that is a
         // defined TimestepAdjustmentType value.
         get
         {
            return m_TimeStepAdjustmentType;
         }
      }

      public IList ReportPoints
      {
         get
         {
            return m_ReportPointsList;
         }
         set
         {
            m_ReportPointsList = value;
         }
      }

      public IDictionary ReportTimes
      {
         get
         {
            return m_ReportTimeToNullMap;
         }
         set
         {
            m_ReportTimeToNullMap = value;
         }
      }

		#endregion Properties 

		#region Methods (2) 

      public Syrofen.Domain.ModelingObjects.Water.EpaNetEngine_FrictionMethodEnum GetWTRGFrictionMethod()
      {
         // Only DarcyWeisbach maps to Darcy_Weisbach; every other value of the stored method maps
         // to Hazen_Williams.
         switch (this.m_SteadyStateFrictionMethod)
         {
            case HammerFrictionMethod.DarcyWeisbach:
               return Syrofen.Domain.ModelingObjects.Water.EpaNetEngine_FrictionMethodEnum.Darcy_Weisbach;
            default:
               return Syrofen.Domain.ModelingObjects.Water.EpaNetEngine_FrictionMethodEnum.Hazen_Williams;
         }
      }

		/// <summary>
		/// c3cc196: 01110 23592 9500 75 20
		/// Flag, timestep, reporting time interval (unless the reporting times have been fixed), max precentage for the time step, flag for adjustment.
		/// Cheat Sheet: flag determines wheter we output the timestep at "all" (by default) or at "time intervals"
		/// </summary>
		/// <param name="value"></param>
		public void SetUserTimeStepOptions(string value)
		{
         // Splits on single spaces, so doubled spaces produce empty tokens that fail parsing.
         // Token 0 is never read; tokens 1 to 5 carry the flag, the time step, the output type,
         // the maximum adjustment and the adjustment type.
         string[] split = value.Split(' ');
         // With fewer than six tokens the call does nothing and logs nothing, leaving all stored
         // options unchanged.
         if (split.Length >= 6)
         {
            try
            {
               // Any non-zero integer turns the user time step on; a token that is not an integer
               // throws and is caught below.
               bool useCustomReportTimeStep = int.Parse(split[1], CultureInfo.InvariantCulture) != 0;
               double userDefinedTimeStep = 0;
               // When the flag is 0 the time-step token is not parsed at all, so it may hold
               // anything, and the stored step becomes 0.
               if(useCustomReportTimeStep)
                  userDefinedTimeStep = double.Parse(split[2], CultureInfo.InvariantCulture);

               int outputTimeStepType = int.Parse(split[3], CultureInfo.InvariantCulture);

               double maxAdjustment = 50;
               // A literal "?" means no value was given and falls back to 50, not to the field's
               // initial 75.
               if(split[4] != "?")
                  maxAdjustment = double.Parse(split[4], CultureInfo.InvariantCulture);

               int adjustment = int.Parse(split[5], CultureInfo.InvariantCulture);

               // Fields are written only after every parse has succeeded, so a bad token leaves
               // all previous settings in place. Example: "x 1 0.5 0 ? 2" stores true, 0.5 and 50,
               // sets AdjustOnlyIfNecessary, and sets the adjustment type to 2 if 2 is a defined
               // member.
               m_UseUserDefinedTimeStep = useCustomReportTimeStep;
               m_UserDefinedTimeStep = userDefinedTimeStep;
               m_MaxAdjustment = maxAdjustment;

               // Integers that are not defined members are ignored, keeping the previous
               // adjustment type.
               if(Enum.IsDefined(typeof(WTRG.TimestepAdjustmentType), adjustment))
                  m_TimeStepAdjustmentType = (WTRG.TimestepAdjustmentType)adjustment;

               // 0 selects AdjustOnlyIfNecessary; any other integer, including a negative one,
               // selects AdjustConstantly.
               if (outputTimeStepType == 0)
                  m_TimeStepAdjustmentAttribute = WTRG.TimestepAdjustmentAttribute.AdjustOnlyIfNecessary;
               else
                  m_TimeStepAdjustmentAttribute = WTRG.TimestepAdjustmentAttribute.AdjustConstantly;
            }
            catch (Exception ex)
            {
               // Any exception raised while parsing is logged as a warning and swallowed, so the
               // caller is not told that the options were rejected.
               TraceLibrary.WriteLine(HmTraceLevel.Warning, this, "SetUserTimeStepOptions", ex);
            }
         }
      }

		#endregion Methods 
	}
}
