using Syrofen.Support.Support;
using System.Collections;

namespace Syrofen.Calculations.Hammer.Domain.Import
{
   /// <summary>
   /// VapourPressureCategory defines the ID and the appropriate VapourPressure factor.
   /// Vapour Pressure Categories are featured in Project Options.
   /// </summary>
   public class VapourPressureCategory
   {
      private float m_VapourPressure;
      /// <summary>
      /// The names added here are kept in insertion order, and nothing shown reads them back.
      /// </summary>
      private ArrayList m_List = new ArrayList();
      /// <summary>
      /// Starts empty rather than null, so Name is never null unless it is set to null.
      /// </summary>
      private string m_Name = string.Empty;
      public VapourPressureCategory()
      { }

      public void Add(string name)
      {
         m_List.Add(name);
      }

      /// <summary>
      /// The name we give Vapour Pressure Categories in our internal data objects.
      /// </summary>
      public string Name
      {
         get
         {
            return m_Name;
         }
         set
         {
            m_Name = value;
         }
      }

      /// <summary>
      /// The vapour pressure this category maps to.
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
   }
}
