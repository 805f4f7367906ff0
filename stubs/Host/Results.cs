// Stand-in for the host framework's result connections and result record brokers
// (Syrofen.Domain.ModelingObjects): the application asks a connection for the broker of a result
// record type by name, and a broker for the values of that record's fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Syrofen.Support.Support;
using Syrofen.Support.User;

namespace Syrofen.Domain
{
	public static class ConnectionPropertyHelper
	{
		/// <summary>The file name of a database with its extension removed.</summary>
		public static string GetFileNameWithNoDatabaseExtension(string databasePathAndFileName, ConnectionType connectionType)
		{
			return Path.Combine(Path.GetDirectoryName(databasePathAndFileName), Path.GetFileNameWithoutExtension(databasePathAndFileName));
		}
	}
}

namespace Syrofen.Domain.ModelingObjects
{
	/// <summary>
	/// The results of one engine: one broker per result record type, made on first use by
	/// NewResultRecordDataBroker.
	/// </summary>
	public abstract class ResultDataConnectionBase : IResultDataConnection
	{
		private readonly Dictionary<string, IResultRecordDataBroker> m_Brokers = new Dictionary<string, IResultRecordDataBroker>();

		protected ResultDataConnectionBase(IDomainDataSet domainDataSet, INumericalEngine numericalEngine)
		{
			DomainDataSet = domainDataSet;
			NumericalEngine = numericalEngine;
		}

		public IDomainDataSet DomainDataSet { get; private set; }

		public INumericalEngine NumericalEngine { get; private set; }

		/// <summary>The broker of the given result record type.</summary>
		public IResultRecordDataBroker ResultRecordDataBroker(string resultRecordTypeName)
		{
			if (!m_Brokers.ContainsKey(resultRecordTypeName))
				m_Brokers.Add(resultRecordTypeName, NewResultRecordDataBroker(resultRecordTypeName));
			return m_Brokers[resultRecordTypeName];
		}

		/// <summary>The broker of the engine's standard result record.</summary>
		public IResultRecordDataBroker StandardResultRecordDataBroker()
		{
			return NewStandardResultRecordDataBroker();
		}

		public virtual IUserNotification[] GetRunUserNotificationsSummary(int scenarioID)
		{
			return new IUserNotification[0];
		}

		public virtual double[] TimeStepsInSeconds(int scenarioID)
		{
			return new double[0];
		}

		public virtual void Open(int scenarioID)
		{
		}

		public virtual void Close(int scenarioID)
		{
		}

		public virtual void Deactivate(int scenarioID)
		{
		}

		public virtual bool HasResults(int scenarioID)
		{
			return false;
		}

		public virtual bool IsActive(int scenarioID)
		{
			return false;
		}

		public virtual string[] ResultPathAndFileNamesFor(string databasePathAndFileName)
		{
			return new string[0];
		}

		protected virtual IResultRecordDataBroker NewResultRecordDataBroker(string resultRecordTypeName)
		{
			throw new NotSupportedException(resultRecordTypeName);
		}

		protected virtual IResultRecordDataBroker NewStandardResultRecordDataBroker()
		{
			throw new NotSupportedException();
		}

		/// <summary>The IDs of the scenarios that the connection serves.</summary>
		protected HmIDCollection ResultConnectionIDs()
		{
			HmIDCollection ids = new HmIDCollection();
			foreach (int id in ((DomainDataSet)DomainDataSet).ScenarioIDs)
				ids.Add(id);
			return ids;
		}
	}

	/// <summary>Gives the values of the fields of one result record type.</summary>
	public abstract class ResultRecordDataBrokerBase : IResultRecordDataBroker
	{
		protected ResultRecordDataBrokerBase(IResultDataConnection resultDataConnection, string resultRecordTypeName)
		{
			ResultDataConnection = resultDataConnection;
			ResultRecordTypeName = resultRecordTypeName;
		}

		public IResultDataConnection ResultDataConnection { get; private set; }

		public string ResultRecordTypeName { get; private set; }

		public abstract object GetValue(int elementID, int scenarioID, string fieldTypeName, int timeStep);

		public abstract Array GetValuesOverTime(int elementID, int scenarioID, string fieldTypeName);

		/// <summary>The value of each element, by element ID.</summary>
		public virtual IDictionary GetValuesForElementIDs(HmIDCollection elementIDs, int scenarioID, string fieldTypeName, int timeStep)
		{
			IDictionary values = new HmIDToObjectHashtable(elementIDs.Count);
			for (int i = 0; i < elementIDs.Count; i++)
				values[elementIDs[i]] = GetValue(elementIDs[i], scenarioID, fieldTypeName, timeStep);
			return values;
		}

		/// <summary>The value of each element of the given domain element types, by element ID.</summary>
		public virtual IDictionary GetValues(HmIDCollection domainElementTypeIDs, int scenarioID, string fieldTypeName, int timeStep)
		{
			IDictionary values = new HmIDToObjectHashtable();
			for (int i = 0; i < domainElementTypeIDs.Count; i++)
				foreach (DictionaryEntry value in GetValuesForElementIDs(ResultDataConnection.DomainDataSet.DomainElementManager(domainElementTypeIDs[i]).ElementIDs(), scenarioID, fieldTypeName, timeStep))
					values[value.Key] = value.Value;
			return values;
		}

		/// <summary>An empty list of rows with the columns of the collection field.</summary>
		protected ICollectionFieldListManager NewEmptyCollectionFieldListManager(IResultFieldType fieldType, int filterID, out DataTable table)
		{
			table = new DataTable();
			foreach (string columnName in fieldType.ColumnNames)
				table.Columns.Add(columnName, typeof(object));
			return new DataTableList(table);
		}
	}

	public static class CollectionFieldListManagerBase
	{
		public const int NullFilterID = -1;
	}

	/// <summary>The rows of a result collection field, held in a data table; row IDs count from 1.</summary>
	public class DataTableList : ICollectionFieldListManager
	{
		private readonly DataTable m_Table;

		public DataTableList(DataTable table)
		{
			m_Table = table;
		}

		public int Count
		{
			get { return m_Table.Rows.Count; }
		}

		public int Add()
		{
			m_Table.Rows.Add(m_Table.NewRow());
			return m_Table.Rows.Count;
		}

		public IField Field(string columnName)
		{
			return new ColumnField(m_Table, columnName);
		}

		private class ColumnField : IField
		{
			private readonly DataTable m_Table;
			private readonly string m_ColumnName;

			public ColumnField(DataTable table, string columnName)
			{
				m_Table = table;
				m_ColumnName = columnName;
			}

			public object GetValue(int rowID)
			{
				object value = m_Table.Rows[rowID - 1][m_ColumnName];
				return value == DBNull.Value ? null : value;
			}

			public IDictionary GetValues()
			{
				IDictionary values = new HmIDToObjectHashtable();
				for (int row = 1; row <= m_Table.Rows.Count; row++)
					values[row] = GetValue(row);
				return values;
			}
		}
	}
}
