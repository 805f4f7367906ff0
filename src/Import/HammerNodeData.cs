/*
 * Holds one node read from a Hammer data file: a node type fixed at construction, a plan location,
 * an elevation and a write-only state. LoadNodeSpecificParameters walks the node's parameter
 * block. It skips the block header, then reads one code at a time until a zero code, and hands
 * each code to the virtual LoadNodeSpecificParameter, which subclasses override to read the values
 * they know. AssignAnyNeededTableData is an empty hook for subclasses that need tables looked up
 * by ID.
 */
using System;
using System.Collections;

namespace Syrofen.Calculations.Hammer.Domain.Import
{
   /// <summary>
   /// Data object for a Hammer Node Element from a Hammer data file.
   /// </summary>
   public class HammerNodeData : HammerElementDataBase
   {
      #region Fields (4) 

      private Syrofen.Idaho.HAMMER.Integration.HammerNodeType m_HammerNodeType;
      private float m_Elevation;
      protected int m_State;
      private Syrofen.Support.Support.GeometryPoint m_Location = Syrofen.Support.Support.GeometryPoint.Empty;

      #endregion Fields 

      #region Constructors (1) 

      public HammerNodeData(Syrofen.Idaho.HAMMER.Integration.HammerNodeType nodeType)
      {
         m_HammerNodeType = nodeType;
      }

      #endregion Constructors 

      #region Properties (7) 

      public Syrofen.Idaho.HAMMER.Integration.HammerNodeType HammerNodeType
      {
         get
         {
            return m_HammerNodeType;
         }
      }

      public Syrofen.Support.Support.GeometryPoint Location
      {
         get
         {
            return m_Location;
         }
      }

      public double LocationX
      {
         get
         {
            return m_Location.X;
         }
         set
         {
            m_Location.X = value;
         }
      }

      public double LocationY
      {
         get
         {
            return m_Location.Y;
         }
         set
         {
            m_Location.Y = value;
         }
      }

      public float Elevation
      {
         get
         {
            return m_Elevation;
         }
         set
         {
            m_Elevation = value;
         }
      }

      public Int32 State
      {
         set
         {
            m_State = value;
         }
      }

      public bool IsDirectedNodeType
      {
         get
         {
            // True for any subclass that implements IHammerDirectedNodeData, such as
            // CheckValveBetween2PipesNodeData; the test is on the runtime type, not on
            // HammerNodeType.
            return this is IHammerDirectedNodeData;
         }
      }

      #endregion Properties 

      #region Methods (3) 

      public void LoadNodeSpecificParameters(Syrofen.Calculations.Hammer.Support.HammerFileIOReader reader)
      {
         reader.SkipBlockHeader();

         byte type;

         // A zero code ends the block, so zero is never offered to a subclass as a parameter code.
         while ((type = reader.ReadCode()) != 0)
         {
            // A declined code still has a value after it in the file; skipping that value keeps
            // the next ReadCode positioned on the following code.
            if (!LoadNodeSpecificParameter(reader, type))
               reader.SkipNextValueInFile();
         }

      }

      public virtual void AssignAnyNeededTableData(IDictionary tableIDToTableDataMap)
      {
      }

      protected virtual bool LoadNodeSpecificParameter(Syrofen.Calculations.Hammer.Support.HammerFileIOReader reader, byte type)
      {
         // Returning false makes the loop skip every value unless a subclass reads it.
         return false;
      }

      #endregion Methods 
   }
}
