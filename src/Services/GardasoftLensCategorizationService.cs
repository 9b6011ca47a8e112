/*
 * Categorizes lenses by serial number for Gardasoft electronics. The service gives the shared base
 * logic five lens types and a Gardasoft-labelled unknown name, and each lens class pairs a
 * Gardasoft label with its base class's serial-number check. The explicit interface
 * implementations forward straight to the base methods.
 */
using GeneralModuleCore.Services;

namespace ZalvaNex.Services
{
	public class GardasoftLensCategorizationService : AbstractLensCategorizationService, ILensCategorizationService
	{
		protected override string UnknownLens => "Unknown lens (Gardasoft)";
		/// <summary>
		/// As an expression body, this builds a fresh array of new lens objects on every read, and
		/// the base class receives them in the order listed here.
		/// </summary>
		protected override ILensType[] LensTypes => new ILensType[]
		{
			new El1030CGardasoftLens(), new El1030GardasoftLens(), new El1030TcGardasoftLens(),
			new El1640OfGardasoftLens(), new El1640TcGardasoftLens()
		};

		string ILensCategorizationService.CategorizeLens(string serialNumber)
		{
			return base.CategorizeLens(serialNumber);
		}
	}

	public class El1030GardasoftLens : AbstractEl1030, ILensType
	{
		public string GetLensType()
		{
			return "EL-10-30 (Gardasoft)";
		}

		/// <summary>
		/// Each lens class below uses the same explicit forwarding; only the label from GetLensType
		/// differs.
		/// </summary>
		bool ILensType.IsSerialNumberMatch(string serialNumber)
		{
			return base.IsSerialNumberMatch(serialNumber);
		}
	}

	public class El1030CGardasoftLens : AbstractEl1030C, ILensType
	{
		public string GetLensType()
		{
			return "EL-10-30-C (Gardasoft)";
		}

		bool ILensType.IsSerialNumberMatch(string serialNumber)
		{
			return base.IsSerialNumberMatch(serialNumber);
		}
	}

	public class El1030TcGardasoftLens : AbstractEl1030Tc, ILensType
	{
		public string GetLensType()
		{
			return "EL-10-30-TC (Gardasoft)";
		}

		bool ILensType.IsSerialNumberMatch(string serialNumber)
		{
			return base.IsSerialNumberMatch(serialNumber);
		}
	}

	public class El1640TcGardasoftLens : AbstractEl1640Tc, ILensType
	{
		public string GetLensType()
		{
			return "EL-16-40-TC (Gardasoft)";
		}

		bool ILensType.IsSerialNumberMatch(string serialNumber)
		{
			return base.IsSerialNumberMatch(serialNumber);
		}
	}

	public class El1640OfGardasoftLens : AbstractEl1640Of, ILensType
	{
		public string GetLensType()
		{
			return "EL-16-40-OF (Gardasoft)";
		}

		bool ILensType.IsSerialNumberMatch(string serialNumber)
		{
			return base.IsSerialNumberMatch(serialNumber);
		}
	}
}
