// Stand-in for the host application's domain data set (Syrofen.Domain): a small in-memory store.
// Managers are made on first use; fields are made by name on first use and keep one value per
// element ID; element IDs are unique across all managers and above 0. A value keeps the unit it
// was written in, and a field with a working unit reads it converted into that unit. The data
// source is the project file, and the pressure engine "EpaNetEngine" is registered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Syrofen.Calculations.Pressure.Domain;
using Syrofen.Domain.ModelingObjects.Water;
using Syrofen.Support.Support;
using Syrofen.Support.Units;

namespace Syrofen.Domain
{
	/// <summary>The in-memory domain data set, with one base scenario that is active.</summary>
	public class DomainDataSet : IDomainDataSet, IDomainDataSetBulkOperations, IScenarioManager, IFieldManager, IAlternativeManager,
		IDomainDataSetManager, IDataSourceConnection
	{
		/// <summary>The values a new set of calculation options starts with, where the import writes none.</summary>
		private static readonly Dictionary<string, object> s_CalculationOptionDefaults = new Dictionary<string, object>
		{
			{ "CalculationType", EpaNetEngine_CalculationTypeEnum.EXTENDED_PERIOD },
			{ "EpaNetEngine_Duration", 86400.0 },
			{ "EpaNetEngine_HydraulicTimeStep", 3600.0 },
			{ "HammerNumericalEngine_SpecifyInitialConditions", true },
			{ "HammerNumericalEngine_InitializeHammerRunAtTime", 0.0 },
			{ "HammerNumericalEngine_GenerateAnimationData", true }
		};

		private const int PIPE_ELEMENT_TYPE = 69;
		private const int PIPE_LABELS = 21;

		private int m_LastID;
		private readonly Dictionary<string, FieldStore> m_Stores = new Dictionary<string, FieldStore>();
		private readonly Dictionary<int, ElementManager> m_DomainManagers = new Dictionary<int, ElementManager>();
		private readonly Dictionary<int, ElementManager> m_SupportManagers = new Dictionary<int, ElementManager>();
		private readonly Dictionary<string, ElementManager> m_CalculationOptionsManagers = new Dictionary<string, ElementManager>();
		private readonly Dictionary<string, CollectionList> m_CrossElementLists = new Dictionary<string, CollectionList>();
		private readonly Dictionary<int, int> m_DomainElementTypes = new Dictionary<int, int>();
		private readonly Dictionary<int, Scenario> m_Scenarios = new Dictionary<int, Scenario>();
		private readonly ElementManager m_ProfileManager;
		private readonly Dictionary<string, object> m_NumericalEngines = new Dictionary<string, object>();
		private readonly string m_ProjectFileName;
		private readonly ConnectionType m_ConnectionType;

		/// <summary>A data set whose project file is the given one, or a new name in the temporary folder.</summary>
		public DomainDataSet(string projectFileName = null, ConnectionType connectionType = ConnectionType.File)
		{
			m_ProjectFileName = projectFileName ?? Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			m_ConnectionType = connectionType;
			m_ProfileManager = new ElementManager(this, 0);
			Scenario baseScenario = new Scenario(this, NewID());
			m_Scenarios.Add(baseScenario.Id, baseScenario);
			ActiveScenarioID = baseScenario.Id;
			m_NumericalEngines.Add("EpaNetEngine", new EpaNetEngine(this));
		}

		#region IDomainDataSet

		public int Id
		{
			get { return 1; }
		}

		public IDomainDataSetManager DomainDataSetManager
		{
			get { return this; }
		}

		public IDataSourceConnection DataSource
		{
			get { return this; }
		}

		public object GetConnectionProperty(ConnectionProperty connectionProperty)
		{
			return connectionProperty == ConnectionProperty.ConnectionString ? (object)m_ProjectFileName : m_ConnectionType;
		}

		public object NumericalEngine(string numericalEngineName)
		{
			return m_NumericalEngines[numericalEngineName];
		}

		/// <summary>The IDs of the scenarios.</summary>
		public ICollection<int> ScenarioIDs
		{
			get { return m_Scenarios.Keys; }
		}

		public IAlternativeManager AlternativeManager(string alternativeName)
		{
			return this;
		}

		public IField AlternativeField(string fieldName, int domainElementTypeID, int alternativeID)
		{
			return new Field(Store(fieldName), delegate(int id) { return DomainElementTypeID(id) == domainElementTypeID; });
		}

		public IField AlternativeField(string fieldName, int alternativeTypeID, int domainElementTypeID, int alternativeID)
		{
			return AlternativeField(fieldName, domainElementTypeID, alternativeID);
		}

		public IDomainDataSetType DomainDataSetType()
		{
			return new ResultSchema();
		}

		public IScenarioManager ScenarioManager
		{
			get { return this; }
		}

		public IFieldManager FieldManager
		{
			get { return this; }
		}

		public ISupportElementManager ProfileManager
		{
			get { return m_ProfileManager; }
		}

		public IDomainElementManager DomainElementManager(int domainElementTypeID)
		{
			return Manager(m_DomainManagers, domainElementTypeID);
		}

		public ISupportElementManager SupportElementManager(int supportElementTypeID)
		{
			return Manager(m_SupportManagers, supportElementTypeID);
		}

		#endregion

		#region IDomainDataSetBulkOperations

		/// <summary>True between EnterBulkOperationState and ExitBulkOperationState.</summary>
		public bool IsInBulkOperation { get; private set; }

		public void EnterBulkOperationState(BulkOperationType bulkOperationType)
		{
			IsInBulkOperation = true;
		}

		public void ExitBulkOperationState()
		{
			IsInBulkOperation = false;
		}

		#endregion

		#region IScenarioManager

		public int ActiveScenarioID { get; set; }

		public object Element(int id)
		{
			return m_Scenarios[id];
		}

		public ICalculationOptionsManager CalculationOptionsManager(string numericalEngineName)
		{
			if (!m_CalculationOptionsManagers.ContainsKey(numericalEngineName))
				m_CalculationOptionsManagers.Add(numericalEngineName, new ElementManager(this, 0));
			return m_CalculationOptionsManagers[numericalEngineName];
		}

		#endregion

		#region IFieldManager

		/// <summary>
		/// A field over the elements of one kind: pipes for element type 21, every node for
		/// <see cref="ModelingElementType.Node"/>, every element otherwise.
		/// </summary>
		public IField ModelingElementField(string fieldName, ModelingElementType modelingElementType, int domainElementTypeID)
		{
			if (domainElementTypeID == PIPE_LABELS)
				return new Field(Store(fieldName), delegate(int id) { return DomainElementTypeID(id) == PIPE_ELEMENT_TYPE; });
			if (modelingElementType == ModelingElementType.Node)
				return new Field(Store(fieldName), delegate(int id) { int type = DomainElementTypeID(id); return type > 0 && type != PIPE_ELEMENT_TYPE; });
			return new Field(Store(fieldName), delegate(int id) { return true; });
		}

		#endregion

		internal int NewID()
		{
			return ++m_LastID;
		}

		internal FieldStore Store(string fieldName)
		{
			if (!m_Stores.ContainsKey(fieldName))
				m_Stores.Add(fieldName, new FieldStore());
			return m_Stores[fieldName];
		}

		internal void SetDomainElementType(int id, int domainElementTypeID)
		{
			m_DomainElementTypes[id] = domainElementTypeID;
		}

		/// <summary>The domain element type of an element, 0 for anything else.</summary>
		public int DomainElementTypeID(int id)
		{
			int type;
			return m_DomainElementTypes.TryGetValue(id, out type) ? type : 0;
		}

		internal void SetCalculationOptionDefaults(int calculationOptionsID)
		{
			foreach (KeyValuePair<string, object> option in s_CalculationOptionDefaults)
				new Field(Store(option.Key), null).SetValue(calculationOptionsID, option.Value);
		}

		internal CollectionList CrossElementList(string key)
		{
			if (!m_CrossElementLists.ContainsKey(key))
				m_CrossElementLists.Add(key, new CollectionList());
			return m_CrossElementLists[key];
		}

		private ElementManager Manager(Dictionary<int, ElementManager> managers, int typeID)
		{
			if (!managers.ContainsKey(typeID))
				managers.Add(typeID, new ElementManager(this, managers == m_DomainManagers ? typeID : 0));
			return managers[typeID];
		}
	}

	/// <summary>
	/// The manager of one kind of element: domain elements, support elements, calculation options
	/// of one engine or profiles.
	/// </summary>
	public class ElementManager : IDomainElementManager, ISupportElementManager, ICalculationOptionsManager, IDomainElementType
	{
		private readonly DomainDataSet m_DataSet;
		private readonly int m_DomainElementTypeID;
		private readonly Dictionary<int, DomainElement> m_Elements = new Dictionary<int, DomainElement>();

		internal ElementManager(DomainDataSet dataSet, int domainElementTypeID)
		{
			m_DataSet = dataSet;
			m_DomainElementTypeID = domainElementTypeID;
		}

		public int Id
		{
			get { return m_DomainElementTypeID; }
		}

		public int Count
		{
			get { return m_Elements.Count; }
		}

		public HmIDCollection ElementIDs()
		{
			HmIDCollection ids = new HmIDCollection();
			foreach (int id in m_Elements.Keys)
				ids.Add(id);
			return ids;
		}

		/// <summary>
		/// A result field. The host computes the pipe lengths: the user-defined length, or else the
		/// length of the pipe's drawing.
		/// </summary>
		public IField ResultField(string fieldName, string resultRecordTypeName)
		{
			FieldStore lengths = new FieldStore();
			IField isUserDefined = ElementField("Physical_IsUserDefinedLength"), userDefinedLength = ElementField("Physical_UserDefinedLength"), geometry = ElementField("HMIGeometry");
			foreach (int id in m_Elements.Keys)
			{
				double length = 0.0;
				if (true.Equals(isUserDefined.GetValue(id)))
					length = (double)userDefinedLength.GetValue(id);
				else if (geometry.GetValue(id) is GeometryPoint[] points)
					for (int i = 1; i < points.Length; i++)
						length += Math.Sqrt(Math.Pow(points[i].X - points[i - 1].X, 2) + Math.Pow(points[i].Y - points[i - 1].Y, 2));
				lengths.Values[id] = length;
				lengths.Units[id] = UnitConversionManager.UnitIndex.None;
			}
			return new Field(lengths, m_Elements.ContainsKey);
		}

		public int Add()
		{
			int id = m_DataSet.NewID();
			m_Elements.Add(id, new DomainElement(this, id));
			if (m_DomainElementTypeID > 0)
				m_DataSet.SetDomainElementType(id, m_DomainElementTypeID);
			return id;
		}

		public object Element(int id)
		{
			return m_Elements[id];
		}

		public IField ModelingElementField(string fieldName)
		{
			return ElementField(fieldName);
		}

		public IField DomainElementField(string fieldName, string alternativeName)
		{
			return ElementField(fieldName);
		}

		public IField SupportElementField(string fieldName)
		{
			return ElementField(fieldName);
		}

		public IField CalculationOptionsField(string fieldName)
		{
			return ElementField(fieldName);
		}

		public ICrossElementFieldListManager CrossElementFieldListManager(string collectionFieldName, string alternativeName, int alternativeID, SortContextCollection sortContexts, FilterContextCollection filterContexts)
		{
			return m_DataSet.CrossElementList(collectionFieldName + "|" + alternativeID);
		}

		public IDomainElementType DomainElementType()
		{
			return this;
		}

		private IField ElementField(string fieldName)
		{
			return new Field(m_DataSet.Store(fieldName), m_Elements.ContainsKey);
		}
	}

	/// <summary>An element seen as calculation options or as a selection set (profile).</summary>
	public class DomainElement : ICalculationOptions, ISelectionSet
	{
		private readonly ElementManager m_Manager;

		internal DomainElement(ElementManager manager, int id)
		{
			m_Manager = manager;
			Id = id;
		}

		public int Id { get; private set; }

		public IField CalculationOptionsField(string fieldName)
		{
			return m_Manager.CalculationOptionsField(fieldName);
		}

		public IField SelectionSetField(string fieldName)
		{
			return m_Manager.SupportElementField(fieldName);
		}
	}

	/// <summary>A scenario: its calculation options and alternatives are made on first use.</summary>
	public class Scenario : IScenario, IResultManager
	{
		private string m_ResultEngineName;
		private readonly DomainDataSet m_DataSet;
		private readonly Dictionary<string, int> m_CalculationOptionsIDs = new Dictionary<string, int>();
		private readonly Dictionary<string, int> m_AlternativeIDs = new Dictionary<string, int>();

		internal Scenario(DomainDataSet dataSet, int id)
		{
			m_DataSet = dataSet;
			Id = id;
		}

		public int Id { get; private set; }

		public int ActiveTimeStep { get; set; }

		public int CalculationOptionsID(string numericalEngineName)
		{
			if (!m_CalculationOptionsIDs.ContainsKey(numericalEngineName))
			{
				int id = ((ElementManager)m_DataSet.CalculationOptionsManager(numericalEngineName)).Add();
				m_DataSet.SetCalculationOptionDefaults(id);
				m_CalculationOptionsIDs.Add(numericalEngineName, id);
			}
			return m_CalculationOptionsIDs[numericalEngineName];
		}

		/// <summary>Whether the scenario has results of the given engine.</summary>
		public IResultManager ResultManager(string numericalEngineName)
		{
			m_ResultEngineName = numericalEngineName;
			return this;
		}

		public bool HasResults
		{
			get { return ((INumericalEngine)m_DataSet.NumericalEngine(m_ResultEngineName)).ResultDataConnection.HasResults(Id); }
		}

		public int AlternativeID(string alternativeName)
		{
			if (!m_AlternativeIDs.ContainsKey(alternativeName))
				m_AlternativeIDs.Add(alternativeName, m_DataSet.NewID());
			return m_AlternativeIDs[alternativeName];
		}
	}

	/// <summary>The values of one field, each with the unit index it was written in.</summary>
	internal class FieldStore
	{
		public readonly Dictionary<int, object> Values = new Dictionary<int, object>();
		public readonly Dictionary<int, int> Units = new Dictionary<int, int>();
	}

	/// <summary>
	/// A view of one field store, limited to the elements of its manager, with its own working
	/// unit.
	/// </summary>
	internal class Field : IEditField, IUnitizedField, ICollectionField, IGeometryPointField, IGeometryPolylineField
	{
		private readonly FieldStore m_Store;
		private readonly System.Predicate<int> m_Includes;

		public Field(FieldStore store, System.Predicate<int> includes)
		{
			m_Store = store;
			m_Includes = includes;
		}

		public int WorkingUnitIndex { get; set; }

		public object GetValue(int id)
		{
			object value;
			if (!m_Store.Values.TryGetValue(id, out value))
				return null;
			int unitIndex = m_Store.Units[id];
			if (value is double && unitIndex != UnitConversionManager.UnitIndex.None && WorkingUnitIndex != UnitConversionManager.UnitIndex.None && unitIndex != WorkingUnitIndex)
				return Unit.FromIndex(WorkingUnitIndex).ConvertFrom((double)value, Unit.FromIndex(unitIndex));
			return value;
		}

		public IDictionary GetValues()
		{
			HmIDToObjectHashtable values = new HmIDToObjectHashtable();
			foreach (int id in m_Store.Values.Keys)
				if (m_Includes == null || m_Includes(id))
					values.Add(id, GetValue(id));
			return values;
		}

		public void SetValue(int id, object value)
		{
			m_Store.Values[id] = value is float ? (double)(float)value : value;
			m_Store.Units[id] = WorkingUnitIndex;
		}

		public double GetDoubleValue(int id)
		{
			object value = GetValue(id);
			return value == null ? double.NaN : System.Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
		}

		public ICollectionFieldListManager GetEmptyCollectionFieldListManager()
		{
			return new CollectionList();
		}

		public void SetPoint(int id, GeometryPoint point)
		{
			SetValue(id, point);
		}

		public void SetPoints(int id, GeometryPoint[] points)
		{
			SetValue(id, points);
		}
	}

	/// <summary>
	/// The rows of a collection field, or of a cross-element list whose rows belong to the active
	/// element; columns are made by name on first use.
	/// </summary>
	public class CollectionList : ICrossElementFieldListManager
	{
		private readonly Dictionary<string, FieldStore> m_Columns = new Dictionary<string, FieldStore>();
		private readonly Dictionary<int, int> m_RowOwners = new Dictionary<int, int>();
		private int m_ActiveElementID;

		public int ActiveElementID
		{
			set { m_ActiveElementID = value; }
		}

		/// <summary>The number of rows.</summary>
		public int Count
		{
			get { return m_RowOwners.Count; }
		}

		/// <summary>The element that a row of a cross-element list belongs to.</summary>
		public int RowOwner(int rowID)
		{
			return m_RowOwners[rowID];
		}

		public int Add()
		{
			int rowID = m_RowOwners.Count + 1;
			m_RowOwners.Add(rowID, m_ActiveElementID);
			return rowID;
		}

		public IField Field(string columnName)
		{
			if (!m_Columns.ContainsKey(columnName))
				m_Columns.Add(columnName, new FieldStore());
			return new Field(m_Columns[columnName], m_RowOwners.ContainsKey);
		}
	}
}

namespace Syrofen.Domain
{
	/// <summary>The schema of the result collection fields: their column names.</summary>
	internal class ResultSchema : IDomainDataSetType, IResultRecordType, IResultFieldType
	{
		private static readonly Dictionary<string, string[]> s_Columns = new Dictionary<string, string[]>
		{
			{ "MaxHeadValues", new[] { "MaxHeadValues_MaxHead" } },
			{ "MinHeadValues", new[] { "MinHeadValues_MinHead" } },
			{ "MaxPressureValues", new[] { "MaxPressureValues_MaxPressure" } },
			{ "MinPressureValues", new[] { "MinPressureValues_MinPressure" } },
			{ "MaxVaporValues", new[] { "MaxVaporValues_MaxVaporValue" } },
			{ "MaxAirVolumeValues", new[] { "MaxAirVolumeValues_MaxAirVolume" } },
			{ "AirAndVaporPocketValues", new[] { "AirAndVaporPocketValues_PipeID", "AirAndVaporPocketValues_PointCount", "AirAndVaporPocketValues_PercentFromStart",
				"AirAndVaporPocketValues_MaximumVolume", "AirAndVaporPocketValues_GasVolume", "AirAndVaporPocketValues_NumberOfCollapses", "TypeOfVolume" } }
		};

		public string[] ColumnNames { get; private set; }

		public IResultRecordType ResultRecordType(string resultRecordTypeName)
		{
			return this;
		}

		public IResultFieldType FieldType(string fieldName)
		{
			return new ResultSchema { ColumnNames = s_Columns[fieldName] };
		}
	}
}
