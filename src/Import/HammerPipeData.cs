/*
 * Holds one pipe read from a Hammer data file: end-node labels, length, diameter, friction values,
 * wave speed, initial flow, end heads, roughness, material ID and a check-valve flag, all set and
 * read through properties. The Hazen-Williams coefficient starts as NaN, meaning not given. On the
 * first read it is derived from the Darcy-Weisbach factor, the initial flow and the diameter, then
 * cached. Roughness is written in inches but stored and read in feet. GetWTRGMaterialLabel turns
 * the material ID into a localized label.
 */
using System;
using Syrofen.Support.Support;
using Syrofen.Support.Units;
using Syrofen.Idaho.HAMMER.Integration;

namespace Syrofen.Calculations.Hammer.Domain.Import
{
   /// <summary>
   /// Data object for a Hammer Pipe Element from a Hammer data file.
   /// </summary>
   public class HammerPipeData : HammerElementDataBase
   {
      #region Fields (15) 

      private string m_FromNodeLabel;
      private string m_ToNodeLabel;
      private string m_PrevPreset;
      private float m_Length;
      private float m_Diameter;
      private float m_FrictionCoeffDarcy;
      /// <summary>
      /// NaN is the "not yet known" marker the getter tests; setting the property back to NaN makes
      /// the next read derive the value again.
      /// </summary>
      private float m_FrictionCoeffHazen = float.NaN;
      private float m_WaveVelocity;
      private float m_InitFlow;
      private float m_HeadAtStartNode;
      private float m_HeadAtStopNode;
      private float m_RoughnessHeightInFeet;
      private int m_HammerMaterialID;
      private bool m_UseRoughnessHeight;
      private bool m_HasCheckValve;

      #endregion Fields 

      #region Constructors (1) 

      public HammerPipeData()
      {
      }

      #endregion Constructors 

      #region Properties (16) 

      public float Length
      {
         get
         {
            return m_Length;
         }
         set
         {
            m_Length = value;
         }
      }

      public float Diameter
      {
         get
         {
            return m_Diameter;
         }
         set
         {
            m_Diameter = value;
         }
      }

      public float FrictionCoeffDarcy
      {
         get
         {
            return m_FrictionCoeffDarcy;
         }
         set
         {
            m_FrictionCoeffDarcy = value;
         }
      }

      public float FrictionCoeffHazen
      {
         get
         {
            // The result is cached in the field, so FrictionCoeffDarcy, InitFlow and Diameter must
            // be set before the first read; changing them afterwards does not refresh the cached
            // value.
            if (float.IsNaN(m_FrictionCoeffHazen))
            {
               double flow = this.InitFlow;
               // Diameter is taken as inches and converted to feet before the conversion, e.g. 6
               // in becomes 0.5 ft; InitFlow is passed through unconverted.
               double dia = Unit.Feet.ConvertFrom(this.Diameter, Unit.Inches);
               m_FrictionCoeffHazen = (float)SupportUtilities.ConvertFromDWfToHazen((double)this.FrictionCoeffDarcy, flow, dia);
            }
            return m_FrictionCoeffHazen;
         }
         set
         {
            m_FrictionCoeffHazen = value;
         }
      }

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

      public float InitFlow
      {
         get
         {
            return m_InitFlow;
         }
         set
         {
            m_InitFlow = value;
         }
      }

      public float HeadAtStartNode
      {
         get
         {
            return m_HeadAtStartNode;
         }
         set
         {
            m_HeadAtStartNode = value;
         }
      }

      public float HeadAtStopNode
      {
         get
         {
            return m_HeadAtStopNode;
         }
         set
         {
            m_HeadAtStopNode = value;
         }
      }

      public float RoughnessHeightInInches
      {
         set
         {
            // Only the feet value is kept, e.g. 0.6 in is stored as 0.05 ft; no getter returns the
            // value in inches.
            m_RoughnessHeightInFeet = (float)Unit.Feet.ConvertFrom(value, Unit.Inches);
         }
      }

      public float RoughnessHeightInFeet
      {
         get
         {
            return m_RoughnessHeightInFeet;
         }
      }

      public string FromNodeLabel
      {
         get
         {
            return m_FromNodeLabel;
         }
         set
         {
            m_FromNodeLabel = value;
         }
      }

      public string ToNodeLabel
      {
         get
         {
            return m_ToNodeLabel;
         }
         set
         {
            m_ToNodeLabel = value;
         }
      }

      public string PrevPreset
      {
         get
         {
            return m_PrevPreset;
         }
         set
         {
            m_PrevPreset = value;
         }
      }

      public int HammerMaterialID
      {
         get
         {
            return m_HammerMaterialID;
         }
         set
         {
            m_HammerMaterialID = value;
         }
      }

      public bool UseRoughnessHeight
      {
         get
         {
            return m_UseRoughnessHeight;
         }
         set
         {
            m_UseRoughnessHeight = value;
         }
      }

      public bool HasCheckValve
      {
         get
         {
            return m_HasCheckValve;
         }
         set
         {
            m_HasCheckValve = value;
         }
      }

      #endregion Properties 

      #region Methods (1) 

      public string GetWTRGMaterialLabel()
      {
         // IDs that are not HammerMaterial members, and the NotApplicable member, both give
         // string.Empty.
         if(Enum.IsDefined(typeof(HammerMaterial), this.HammerMaterialID))
         {
            HammerMaterial hammerMat = (HammerMaterial)this.HammerMaterialID;
            if (hammerMat != HammerMaterial.NotApplicable)
            {
               // The text key is built from the enum member name, so renaming a HammerMaterial
               // member changes which text entry is looked up.
               string materialLabelIndex = "hdi.Material_" + hammerMat.ToString();
               return TextManager.Current[materialLabelIndex];
            }
         }
         return string.Empty;
      }

      #endregion Methods 
   }
}
