/*
 * Direction of a transfer; None is the default on a MessageFile.
 */
namespace Ralberel.Net.Client.Feeder
{
	public enum TransferDirection
	{
		None,
		Receive,
		Send
	}
}
