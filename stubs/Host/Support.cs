// Stand-in for the host framework's support library (Syrofen.Support.*): text lookup, progress,
// user notifications, geometry, tracing, hydraulic conversions and interpolation.
using System;
using System.Collections;
using System.Globalization;
using Syrofen.Support.Units;

namespace Syrofen.Support.User
{
	/// <summary>The level of a user notification.</summary>
	public enum NotificationLevel
	{
		Info,
		Warning,
		Error,
		Issue,
		AdvisoryImportantToSave
	}

	/// <summary>A message to the user, owned by an element or a scenario.</summary>
	public interface IUserNotification
	{
		int ElementId { get; }
		NotificationLevel Level { get; }
		string MessageKey { get; }
		bool ExcludeFromDuplicateProcessing { set; }
	}

	/// <summary>A user notification; the text is looked up by its message key.</summary>
	public class StandardUserNotification : IUserNotification
	{
		public StandardUserNotification(int elementId, NotificationLevel level, string messageKey, string source, int elementTypeId, string elementLabel, int timeStep)
		{
			ElementId = elementId;
			Level = level;
			MessageKey = messageKey;
			Source = source;
			TimeStep = timeStep;
		}

		public int ElementId { get; private set; }
		public NotificationLevel Level { get; private set; }
		public string MessageKey { get; private set; }
		public string Source { get; private set; }
		public int TimeStep { get; private set; }
		public object[] Parameters { get; set; }
		public Unit[] Units { get; set; }
		public bool ExcludeFromDuplicateProcessing { get; set; }

		public override string ToString()
		{
			string text = Level + " " + Syrofen.Support.Support.TextManager.Current[MessageKey, Parameters ?? new object[0]] + " (element " + ElementId.ToString(CultureInfo.InvariantCulture) + ")";
			return TimeStep >= 0 ? text + " at time step " + TimeStep.ToString(CultureInfo.InvariantCulture) : text;
		}
	}

	/// <summary>Reports the progress of a long task.</summary>
	public interface IProgressIndicator
	{
		bool CanCancel { set; }
		void AddTask(string taskName);
		void IncrementTask();
		void BeginTask(int steps);
		void IncrementStep();
		void EndTask();
		void Done();
	}

	/// <summary>Shows the status of a long task to the user; here, nothing is shown.</summary>
	public class StatusManager
	{
		public StatusManager(string title, string message, IProgressIndicator progressIndicator)
		{
		}
	}

	/// <summary>A progress indicator that shows nothing.</summary>
	public class NullProgressIndicator : IProgressIndicator
	{
		public bool CanCancel { set { } }
		public void AddTask(string taskName) { }
		public void IncrementTask() { }
		public void BeginTask(int steps) { }
		public void IncrementStep() { }
		public void EndTask() { }
		public void Done() { }
	}
}

namespace Syrofen.Support.Support
{
	/// <summary>
	/// Looks up user texts. There is no text table here: a text is its key, followed by its
	/// arguments in parentheses.
	/// </summary>
	public class TextManager
	{
		private static readonly TextManager s_Current = new TextManager();

		public static TextManager Current
		{
			get { return s_Current; }
		}

		public string this[string key]
		{
			get { return key; }
		}

		public string this[string key, params object[] args]
		{
			get { return args.Length == 0 ? key : key + "(" + string.Join(", ", args) + ")"; }
		}
	}

	/// <summary>A point in the model's drawing.</summary>
	public struct GeometryPoint
	{
		public static readonly GeometryPoint Empty = new GeometryPoint();

		public double X { get; set; }
		public double Y { get; set; }
	}

	/// <summary>A list of element IDs.</summary>
	public class HmIDCollection : CollectionBase
	{
		public HmIDCollection()
		{
		}

		public HmIDCollection(int capacity) : base(capacity)
		{
		}

		public int this[int index]
		{
			get { return (int)List[index]; }
		}

		public void Add(int id)
		{
			List.Add(id);
		}

		public bool Contains(int id)
		{
			return List.Contains(id);
		}
	}

	/// <summary>A map from element ID to a value.</summary>
	public interface IHmIDToObjectDictionary
	{
		bool Contains(int id);
		object this[int id] { get; }
	}

	public class HmIDToObjectHashtable : Hashtable, IHmIDToObjectDictionary
	{
		public HmIDToObjectHashtable()
		{
		}

		public HmIDToObjectHashtable(int capacity) : base(capacity)
		{
		}

		bool IHmIDToObjectDictionary.Contains(int id)
		{
			return Contains(id);
		}

		object IHmIDToObjectDictionary.this[int id]
		{
			get { return this[id]; }
		}
	}

	/// <summary>A map from element ID to a real value.</summary>
	public interface IHmIDToDoubleDictionary : IDictionary
	{
		double this[int id] { get; set; }
	}

	public class HmIDToDoubleHashtable : Hashtable, IHmIDToDoubleDictionary
	{
		public HmIDToDoubleHashtable()
		{
		}

		public HmIDToDoubleHashtable(int capacity) : base(capacity)
		{
		}

		double IHmIDToDoubleDictionary.this[int id]
		{
			get { return (double)this[id]; }
			set { this[id] = value; }
		}
	}

	/// <summary>Measures elapsed time; Start restarts it from zero.</summary>
	public class HmCodeTimer
	{
		private readonly System.Diagnostics.Stopwatch m_Stopwatch = new System.Diagnostics.Stopwatch();

		public void Start()
		{
			m_Stopwatch.Restart();
		}

		public long ElapsedMilliseconds
		{
			get { return m_Stopwatch.ElapsedMilliseconds; }
		}
	}

	/// <summary>Hydraulic conversions between friction formulations (US customary units).</summary>
	public static class SupportUtilities
	{
		private const double GRAVITY_FEET_PER_SECOND2 = 32.174;

		/// <summary>
		/// The Hazen-Williams C that gives the same friction loss as the Darcy-Weisbach f for the
		/// given flow (ft^3/s) in a pipe of the given diameter (ft).
		/// </summary>
		public static double ConvertFromDWfToHazen(double darcyF, double flow, double diameterFeet)
		{
			double area = Math.PI * diameterFeet * diameterFeet / 4.0;
			double velocity = Math.Abs(flow) / area;
			double lossPerLength = darcyF * velocity * velocity / (2.0 * GRAVITY_FEET_PER_SECOND2 * diameterFeet);
			return Math.Pow(4.727 * Math.Pow(Math.Abs(flow), 1.852) / (Math.Pow(diameterFeet, 4.8704) * lossPerLength), 1.0 / 1.852);
		}

		/// <summary>
		/// The roughness height (ft) that gives the Darcy-Weisbach f in fully rough flow
		/// (von Karman: 1/sqrt(f) = -2 log10(e / 3.7D)).
		/// </summary>
		public static double ConvertDWFactorToRoughnessHeight(double diameterFeet, double darcyF)
		{
			return 3.7 * diameterFeet * Math.Pow(10.0, -1.0 / (2.0 * Math.Sqrt(darcyF)));
		}
	}
}

namespace Syrofen.Support.Library
{
	/// <summary>The level of a trace message.</summary>
	public enum HmTraceLevel
	{
		Verbose,
		Medium,
		Warning,
		Error
	}

	/// <summary>Writes trace messages to the diagnostics trace.</summary>
	public static class TraceLibrary
	{
		public static void WriteLine(HmTraceLevel level, object source, string method, string message)
		{
			System.Diagnostics.Trace.WriteLine(level + " " + source + "." + method + ": " + message);
		}

		public static void WriteLine(HmTraceLevel level, object source, string method, Exception exception)
		{
			WriteLine(level, source, method, exception.ToString());
		}
	}

	/// <summary>Whether the program runs under the host's own test units; it never does here.</summary>
	public static class TestUnitPermission
	{
		public static bool IsTestUnitRunning()
		{
			return false;
		}
	}

	public static class ProcessLibrary
	{
		public static void WaitForExit(System.Diagnostics.Process process)
		{
			process.WaitForExit();
		}
	}

	public static class FileLibrary
	{
		/// <summary>Makes a file writable; a missing file is left alone.</summary>
		public static void SetReadWriteSafely(string filename)
		{
			if (System.IO.File.Exists(filename))
				System.IO.File.SetAttributes(filename, System.IO.File.GetAttributes(filename) & ~System.IO.FileAttributes.ReadOnly);
		}
	}

	public static class ArrayLibrary
	{
		public static string[] Combine(string[] first, string[] second)
		{
			string[] combined = new string[first.Length + second.Length];
			first.CopyTo(combined, 0);
			second.CopyTo(combined, first.Length);
			return combined;
		}
	}

	/// <summary>Facts about the running application.</summary>
	public static class ApplicationLibrary
	{
		/// <summary>The folder of the running program.</summary>
		public static string ApplicationRuntimePath
		{
			get { return AppContext.BaseDirectory; }
		}
	}
}

namespace Syrofen.Support.NumericalMethods.Interpolation
{
	/// <summary>Interpolation over tabulated values.</summary>
	public static class Interpolator
	{
		/// <summary>
		/// Linear interpolation of <paramref name="x"/> between the two points that enclose it;
		/// gives the value at x and the slope there.
		/// </summary>
		public static void Linear(double[] xValues, double[] yValues, double x, ref double value, ref double slope)
		{
			int i = 1;
			while (i < xValues.Length - 1 && xValues[i] < x)
				i++;
			slope = (yValues[i] - yValues[i - 1]) / (xValues[i] - xValues[i - 1]);
			value = yValues[i - 1] + slope * (x - xValues[i - 1]);
		}
	}
}

namespace Syrofen.Support.Win32Api
{
	/// <summary>The Windows profile (ini file) functions, read from the file itself.</summary>
	public static class Kernel32Dll
	{
		/// <summary>
		/// The integer value of the key in the section of the ini file, or the default when the file,
		/// the section or the key is missing or the value is not an integer.
		/// </summary>
		public static uint GetPrivateProfileInt(string section, string key, int defaultValue, string iniFile)
		{
			if (!System.IO.File.Exists(iniFile))
				return (uint)defaultValue;
			string currentSection = null;
			foreach (string rawLine in System.IO.File.ReadAllLines(iniFile))
			{
				string line = rawLine.Trim();
				if (line.StartsWith("[") && line.EndsWith("]"))
					currentSection = line.Substring(1, line.Length - 2).Trim();
				else if (string.Equals(currentSection, section, StringComparison.OrdinalIgnoreCase) && line.Contains("="))
				{
					string[] pair = line.Split(new char[] { '=' }, 2);
					int value;
					if (string.Equals(pair[0].Trim(), key, StringComparison.OrdinalIgnoreCase))
						return int.TryParse(pair[1].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? (uint)value : (uint)defaultValue;
				}
			}
			return (uint)defaultValue;
		}
	}
}
