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

	public interface IScenario
	{
		int Id { get; }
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
	}

	public interface IDomainDataSet
	{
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
