// Stand-in for the host framework's domain interfaces (Syrofen.Domain): the members the library calls.
using System.Collections;
using Syrofen.Support.Support;

namespace Syrofen.Support.Support
{
	/// <summary>A field: one value per element ID; an unset value reads as null.</summary>
	public interface IField
	{
		object GetValue(int id);
		IDictionary GetValues();
	}
}

namespace Syrofen.Domain
{
	/// <summary>The kinds of modeling element that a field manager field spans.</summary>
	public enum ModelingElementType
	{
		Invalid,
		Node,
		Water,
		Hammer
	}

	/// <summary>The kinds of bulk operation.</summary>
	public enum BulkOperationType
	{
		BulkImport
	}

	public interface IEditField : IField
	{
		void SetValue(int id, object value);
	}

	public interface IUnitizedField : IField
	{
		int WorkingUnitIndex { get; set; }
		double GetDoubleValue(int id);
	}

	public interface ICollectionField : IField
	{
		ICollectionFieldListManager GetEmptyCollectionFieldListManager();
	}

	public interface ICollectionFieldListManager
	{
		int Add();
		IField Field(string columnName);
	}

	public interface ICrossElementFieldListManager : ICollectionFieldListManager
	{
		int ActiveElementID { set; }
	}

	public interface IGeometryPointField
	{
		void SetPoint(int id, GeometryPoint point);
	}

	public interface IGeometryPolylineField
	{
		void SetPoints(int id, GeometryPoint[] points);
	}

	public class SortContextCollection
	{
	}

	public class FilterContextCollection
	{
	}

	public interface IDomainElementType
	{
		int Id { get; }
	}

	public interface IDomainElementManager
	{
		int Add();
		int Count { get; }
		HmIDCollection ElementIDs();
		IField ResultField(string fieldName, string resultRecordTypeName);
		IField ModelingElementField(string fieldName);
		IField DomainElementField(string fieldName, string alternativeName);
		ICrossElementFieldListManager CrossElementFieldListManager(string collectionFieldName, string alternativeName, int alternativeID, SortContextCollection sortContexts, FilterContextCollection filterContexts);
		IDomainElementType DomainElementType();
	}

	public interface ISupportElementManager
	{
		int Add();
		object Element(int id);
		IField ModelingElementField(string fieldName);
		IField SupportElementField(string fieldName);
	}

	public interface ICalculationOptionsManager
	{
		object Element(int id);
		IField CalculationOptionsField(string fieldName);
	}

	public interface ICalculationOptions
	{
		IField CalculationOptionsField(string fieldName);
	}

	public interface ISelectionSet
	{
		IField SelectionSetField(string fieldName);
	}

	/// <summary>An element of the model: a scenario, a domain element, a support element.</summary>
	public interface IModelingElement
	{
		int Id { get; }
	}

	public interface IResultManager
	{
		bool HasResults { get; }
	}

	public interface IScenario : IModelingElement
	{
		IResultManager ResultManager(string numericalEngineName);
		int ActiveTimeStep { get; set; }
		int CalculationOptionsID(string numericalEngineName);
		int AlternativeID(string alternativeName);
	}

	public interface IScenarioManager
	{
		int ActiveScenarioID { get; set; }
		object Element(int id);
		ICalculationOptionsManager CalculationOptionsManager(string numericalEngineName);
	}

	public interface IFieldManager
	{
		IField ModelingElementField(string fieldName, ModelingElementType modelingElementType, int domainElementTypeID);
		IField AlternativeField(string fieldName, int alternativeTypeID, int domainElementTypeID, int alternativeID);
	}

	public interface IAlternativeManager
	{
		IField AlternativeField(string fieldName, int domainElementTypeID, int alternativeID);
	}

	/// <summary>The domain element types the library names.</summary>
	public enum DomainElementType
	{
		HammerPipe = 69,
		HammerAirValve = 301
	}

	public enum ConnectionProperty
	{
		ConnectionString,
		ConnectionType
	}

	public enum ConnectionType
	{
		File,
		SqlServer
	}

	public interface IDataSourceConnection
	{
		object GetConnectionProperty(ConnectionProperty connectionProperty);
	}

	public interface IDomainDataSetManager
	{
		IDataSourceConnection DataSource { get; }
	}

	/// <summary>The schema of a result collection field: the names of its columns.</summary>
	public interface IResultFieldType
	{
		string[] ColumnNames { get; }
	}

	public interface IResultRecordType
	{
		IResultFieldType FieldType(string fieldName);
	}

	public interface IDomainDataSetType
	{
		IResultRecordType ResultRecordType(string resultRecordTypeName);
	}

	public interface IDomainDataSet
	{
		int Id { get; }
		IDomainDataSetManager DomainDataSetManager { get; }
		object NumericalEngine(string numericalEngineName);
		int DomainElementTypeID(int elementID);
		IAlternativeManager AlternativeManager(string alternativeName);
		IDomainDataSetType DomainDataSetType();
		IScenarioManager ScenarioManager { get; }
		IFieldManager FieldManager { get; }
		ISupportElementManager ProfileManager { get; }
		IDomainElementManager DomainElementManager(int domainElementTypeID);
		ISupportElementManager SupportElementManager(int supportElementTypeID);
	}

	public interface IDomainDataSetBulkOperations
	{
		void EnterBulkOperationState(BulkOperationType bulkOperationType);
		void ExitBulkOperationState();
	}
}

namespace Syrofen.Domain
{
	public interface INumericalEngine
	{
		IResultDataConnection ResultDataConnection { get; }
		void Run(ModelingElementCollection scenarios);
	}

	public interface IResultDataConnection
	{
		IDomainDataSet DomainDataSet { get; }
		bool HasResults(int scenarioID);
		double[] TimeStepsInSeconds(int scenarioID);
	}

	public interface IResultRecordDataBroker
	{
		object GetValue(int elementID, int scenarioID, string fieldTypeName, int timeStep);
		IDictionary GetValuesForElementIDs(HmIDCollection elementIDs, int scenarioID, string fieldTypeName, int timeStep);
	}

	/// <summary>A list of modeling elements, such as the scenarios to calculate.</summary>
	public class ModelingElementCollection : CollectionBase
	{
		public IModelingElement this[int index]
		{
			get { return (IModelingElement)List[index]; }
		}

		public void Add(object modelingElement)
		{
			List.Add((IModelingElement)modelingElement);
		}
	}
}
