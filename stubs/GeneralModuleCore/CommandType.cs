// Stand-in for the maker's shared driver library (GeneralModuleCore.Dtos): a command as the
// transporters send it.
namespace GeneralModuleCore.Dtos
{
	/// <summary>
	/// A label, the text sent to the device and the prefix its reply starts with.
	/// </summary>
	public class CommandType
	{
		public CommandType(string commandDescriptionText, string sendCommandIdentifier, string responseCommandIdentifier)
		{
			CommandDescription = commandDescriptionText;
			SendCommandIdentifier = sendCommandIdentifier;
			ResponseCommandIdentifier = responseCommandIdentifier;
		}

		public string CommandDescription { get; }
		public string SendCommandIdentifier { get; }
		public string ResponseCommandIdentifier { get; }
	}
}
