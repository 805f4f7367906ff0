// Stand-in for the host framework's calculation support (Syrofen.Calculations.Support): the
// numerical engine base, the engine input that makes user notifications, and the engine
// exceptions; and for the host's pressure engine (Syrofen.Calculations.Pressure.Domain), a plain
// engine whose run gives a scenario pressure results at its hydraulic time steps.
using System;
using System.Collections.Generic;
using Syrofen.Domain;
using Syrofen.Domain.ModelingObjects;
using Syrofen.Domain.ModelingObjects.Water;
using Syrofen.Support.Units;
using Syrofen.Support.User;

namespace Syrofen.Calculations.Support
{
	/// <summary>The event data of a scenario's calculation.</summary>
	public class ScenarioCalculationEventArgs : EventArgs
	{
		public ScenarioCalculationEventArgs(int scenarioID)
		{
			ScenarioID = scenarioID;
		}

		public int ScenarioID { get; private set; }
	}

	/// <summary>
	/// A numerical engine: Run raises the calculation events around RunImpl; the result data
	/// connection is made on first use.
	/// </summary>
	public abstract class NumericalEngineBase : INumericalEngine
	{
		private IResultDataConnection m_ResultDataConnection;

		protected NumericalEngineBase(IDomainDataSet domainDataSet, string numericalEngineTypeName)
		{
			DomainDataSet = domainDataSet;
			NumericalEngineTypeName = numericalEngineTypeName;
		}

		public event EventHandler CalculationStarted;
		public event EventHandler CalculationFinished;
		public event EventHandler<ScenarioCalculationEventArgs> ScenarioCalculationStarted;
		public event EventHandler<ScenarioCalculationEventArgs> ScenarioCalculationFinished;

		public IDomainDataSet DomainDataSet { get; private set; }

		public string NumericalEngineTypeName { get; private set; }

		public IResultDataConnection ResultDataConnection
		{
			get
			{
				if (m_ResultDataConnection == null)
					m_ResultDataConnection = NewResultDataConnection();
				return m_ResultDataConnection;
			}
		}

		public void Run(ModelingElementCollection scenarios)
		{
			RunImpl(scenarios);
		}

		protected abstract void RunImpl(ModelingElementCollection scenarios);

		protected abstract IResultDataConnection NewResultDataConnection();

		protected void OnCalculationStarted(EventArgs e)
		{
			if (CalculationStarted != null)
				CalculationStarted(this, e);
		}

		protected void OnCalculationFinished(EventArgs e)
		{
			if (CalculationFinished != null)
				CalculationFinished(this, e);
		}

		protected void OnScenarioCalculationStarted(ScenarioCalculationEventArgs e)
		{
			if (ScenarioCalculationStarted != null)
				ScenarioCalculationStarted(this, e);
		}

		protected void OnScenarioCalculationFinished(ScenarioCalculationEventArgs e)
		{
			if (ScenarioCalculationFinished != null)
				ScenarioCalculationFinished(this, e);
		}
	}

	/// <summary>The input of an engine run: the data set, the scenario being run and the notifications it makes.</summary>
	public interface INumericalEngineInput
	{
		IDomainDataSet DomainDataSet { get; }
		int ActiveScenario { get; }
		void SetActiveScenario(int scenarioID);
		void SetErrorSource(string errorSource);
		IUserNotification[] CreateErrorUserNotification(int ownerID, MessageKeys key, int keyMapID);
		IUserNotification[] CreateErrorUserNotification(int ownerID, MessageKeys key, int keyMapID, object[] parameters, Unit[] units);
		IUserNotification[] CreateErrorUserNotification(int ownerID, MessageKeys key, int keyMapID, object[] parameters, Unit[] units, string[] formatters);
		IUserNotification[] CreateErrorUserNotificationForTimeStep(int ownerID, int timeStep, MessageKeys key, int keyMapID);
		IUserNotification[] CreateErrorUserNotificationForTimeStep(int ownerID, int timeStep, MessageKeys key, int keyMapID, object[] parameters, Unit[] units);
		IUserNotification[] CreateWarningUserNotification(int ownerID, MessageKeys key, int keyMapID);
		IUserNotification[] CreateWarningUserNotification(int ownerID, MessageKeys key, int keyMapID, object[] parameters, Unit[] units);
		IUserNotification[] CreateWarningUserNotificationForTimeStep(int ownerID, int timeStep, MessageKeys key, int keyMapID, object[] parameters, Unit[] units);
		IUserNotification[] CreateInfoUserNotification(int ownerID, MessageKeys key, int keyMapID);
		IUserNotification[] CreateInfoUserNotification(int ownerID, MessageKeys key, int keyMapID, object[] parameters, Unit[] units);
	}

	public class GenericNumericalEngineInput : INumericalEngineInput, IDisposable
	{
		private string m_ErrorSource;

		public GenericNumericalEngineInput(IDomainDataSet domainDataSet)
		{
			DomainDataSet = domainDataSet;
		}

		public IDomainDataSet DomainDataSet { get; private set; }

		public int ActiveScenario { get; private set; }

		public void SetActiveScenario(int scenarioID)
		{
			ActiveScenario = scenarioID;
		}

		public void SetErrorSource(string errorSource)
		{
			m_ErrorSource = errorSource;
		}

		public IUserNotification[] CreateErrorUserNotification(int ownerID, MessageKeys key, int keyMapID)
		{
			return Create(NotificationLevel.Error, ownerID, -1, key, null, null);
		}

		public IUserNotification[] CreateErrorUserNotification(int ownerID, MessageKeys key, int keyMapID, object[] parameters, Unit[] units)
		{
			return Create(NotificationLevel.Error, ownerID, -1, key, parameters, units);
		}

		public IUserNotification[] CreateErrorUserNotification(int ownerID, MessageKeys key, int keyMapID, object[] parameters, Unit[] units, string[] formatters)
		{
			return Create(NotificationLevel.Error, ownerID, -1, key, parameters, units);
		}

		public IUserNotification[] CreateErrorUserNotificationForTimeStep(int ownerID, int timeStep, MessageKeys key, int keyMapID)
		{
			return Create(NotificationLevel.Error, ownerID, timeStep, key, null, null);
		}

		public IUserNotification[] CreateErrorUserNotificationForTimeStep(int ownerID, int timeStep, MessageKeys key, int keyMapID, object[] parameters, Unit[] units)
		{
			return Create(NotificationLevel.Error, ownerID, timeStep, key, parameters, units);
		}

		public IUserNotification[] CreateWarningUserNotification(int ownerID, MessageKeys key, int keyMapID)
		{
			return Create(NotificationLevel.Warning, ownerID, -1, key, null, null);
		}

		public IUserNotification[] CreateWarningUserNotification(int ownerID, MessageKeys key, int keyMapID, object[] parameters, Unit[] units)
		{
			return Create(NotificationLevel.Warning, ownerID, -1, key, parameters, units);
		}

		public IUserNotification[] CreateWarningUserNotificationForTimeStep(int ownerID, int timeStep, MessageKeys key, int keyMapID, object[] parameters, Unit[] units)
		{
			return Create(NotificationLevel.Warning, ownerID, timeStep, key, parameters, units);
		}

		public IUserNotification[] CreateInfoUserNotification(int ownerID, MessageKeys key, int keyMapID)
		{
			return Create(NotificationLevel.Info, ownerID, -1, key, null, null);
		}

		public IUserNotification[] CreateInfoUserNotification(int ownerID, MessageKeys key, int keyMapID, object[] parameters, Unit[] units)
		{
			return Create(NotificationLevel.Info, ownerID, -1, key, parameters, units);
		}

		public void Dispose()
		{
		}

		private IUserNotification[] Create(NotificationLevel level, int ownerID, int timeStep, MessageKeys key, object[] parameters, Unit[] units)
		{
			StandardUserNotification notification = new StandardUserNotification(ownerID, level, key.ToString(), m_ErrorSource, -1, string.Empty, timeStep);
			notification.Parameters = parameters;
			notification.Units = units;
			return new IUserNotification[] { notification };
		}
	}

	/// <summary>An engine run that ended in errors.</summary>
	public class EngineFatalErrorException : Exception
	{
		public EngineFatalErrorException(IUserNotification[] userNotifications) : base(string.Join<IUserNotification>("; ", userNotifications))
		{
			UserNotifications = userNotifications;
		}

		public IUserNotification[] UserNotifications { get; private set; }
	}

	/// <summary>An engine run that ended with warnings.</summary>
	public class EngineWarningsException : Exception
	{
		public EngineWarningsException(IUserNotification[] userNotifications) : base(string.Join<IUserNotification>("; ", userNotifications))
		{
			UserNotifications = userNotifications;
		}

		public IUserNotification[] UserNotifications { get; private set; }
	}

	/// <summary>An engine run that the user cancelled.</summary>
	public class EngineCancelException : Exception
	{
		public EngineCancelException(string message) : base(message)
		{
		}
	}
}

namespace Syrofen.Calculations.Pressure.Domain
{
	/// <summary>
	/// The pressure engine. A run gives each scenario results at the hydraulic time steps of its
	/// calculation options (0 to the duration); the calculation type it ran with is kept.
	/// </summary>
	public class EpaNetEngine : Syrofen.Calculations.Support.NumericalEngineBase
	{
		public EpaNetEngine(IDomainDataSet domainDataSet) : base(domainDataSet, "EpaNetEngine")
		{
		}

		/// <summary>The calculation type of the last scenario run.</summary>
		public EpaNetEngine_CalculationTypeEnum LastCalculationType { get; private set; }

		protected override void RunImpl(ModelingElementCollection scenarios)
		{
			ICalculationOptionsManager options = DomainDataSet.ScenarioManager.CalculationOptionsManager("EpaNetEngine");
			for (int i = 0; i < scenarios.Count; i++)
			{
				int optionsID = ((IScenario)scenarios[i]).CalculationOptionsID("EpaNetEngine");
				LastCalculationType = (EpaNetEngine_CalculationTypeEnum)options.CalculationOptionsField("CalculationType").GetValue(optionsID);
				double duration = (double)options.CalculationOptionsField("EpaNetEngine_Duration").GetValue(optionsID);
				double timeStep = (double)options.CalculationOptionsField("EpaNetEngine_HydraulicTimeStep").GetValue(optionsID);
				List<double> times = new List<double>();
				for (double time = 0; time <= duration; time += timeStep)
					times.Add(time);
				((WaterResultDataConnection)ResultDataConnection).SetTimeSteps(scenarios[i].Id, times.ToArray());
			}
		}

		protected override IResultDataConnection NewResultDataConnection()
		{
			return new WaterResultDataConnection(DomainDataSet, this);
		}
	}

	/// <summary>The pressure engine's results: a scenario's time steps.</summary>
	public class WaterResultDataConnection : ResultDataConnectionBase
	{
		private readonly Dictionary<int, double[]> m_TimeSteps = new Dictionary<int, double[]>();

		public WaterResultDataConnection(IDomainDataSet domainDataSet, INumericalEngine numericalEngine) : base(domainDataSet, numericalEngine)
		{
		}

		public int ActiveFireFlowID { get; set; }

		public int ActiveFlushingEventID { get; set; }

		internal void SetTimeSteps(int scenarioID, double[] timeStepsInSeconds)
		{
			m_TimeSteps[scenarioID] = timeStepsInSeconds;
		}

		public override bool HasResults(int scenarioID)
		{
			return m_TimeSteps.ContainsKey(scenarioID);
		}

		public override double[] TimeStepsInSeconds(int scenarioID)
		{
			return HasResults(scenarioID) ? m_TimeSteps[scenarioID] : new double[0];
		}
	}
}
