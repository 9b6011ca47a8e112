// Stand-in for the maker's shared driver library (GeneralModuleCore.Services): lens
// categorization by serial number. Each lens family is told by the code its serial number
// starts with.
using System;

namespace GeneralModuleCore.Services
{
	public interface ILensCategorizationService
	{
		string CategorizeLens(string serialNumber);
	}

	public interface ILensType
	{
		string GetLensType();
		bool IsSerialNumberMatch(string serialNumber);
	}

	public abstract class AbstractLensCategorizationService
	{
		protected abstract string UnknownLens { get; }
		protected abstract ILensType[] LensTypes { get; }

		/// <summary>
		/// The type of the first lens whose rule matches, else UnknownLens.
		/// </summary>
		public string CategorizeLens(string serialNumber)
		{
			foreach (ILensType lensType in LensTypes)
			{
				if (lensType.IsSerialNumberMatch(serialNumber))
				{
					return lensType.GetLensType();
				}
			}

			return UnknownLens;
		}
	}

	public abstract class AbstractSerialNumberCodeLens
	{
		private readonly string _code;

		protected AbstractSerialNumberCodeLens(string code)
		{
			_code = code;
		}

		public bool IsSerialNumberMatch(string serialNumber)
		{
			return serialNumber != null && serialNumber.StartsWith(_code, StringComparison.Ordinal);
		}
	}

	public abstract class AbstractEl1030 : AbstractSerialNumberCodeLens
	{
		protected AbstractEl1030() : base("AL")
		{
		}
	}

	public abstract class AbstractEl1030C : AbstractSerialNumberCodeLens
	{
		protected AbstractEl1030C() : base("AC")
		{
		}
	}

	public abstract class AbstractEl1030Tc : AbstractSerialNumberCodeLens
	{
		protected AbstractEl1030Tc() : base("AT")
		{
		}
	}

	public abstract class AbstractEl1640Tc : AbstractSerialNumberCodeLens
	{
		protected AbstractEl1640Tc() : base("BT")
		{
		}
	}

	public abstract class AbstractEl1640Of : AbstractSerialNumberCodeLens
	{
		protected AbstractEl1640Of() : base("BO")
		{
		}
	}
}
