// Stand-in for the host's licensing facade (Syrofen.LicensingFacade): a licence of the transient
// product that never enables analysis, so every licence check refuses.
namespace Syrofen.LicensingFacade
{
	public class Product
	{
		public Product(int id)
		{
			ID = id;
		}

		public int ID { get; private set; }
	}

	public static class ProductRelease
	{
		public const int UnlimitedSize = -1;
	}

	public class License
	{
		public License()
		{
			Product = new Product(1225);
		}

		public Product Product { get; private set; }

		public int SizeEnabled
		{
			get { return 0; }
		}

		/// <summary>Whether analysis is enabled; it never is.</summary>
		public bool IsAnalysisEnabledMessage(bool showMessage)
		{
			return false;
		}
	}
}
