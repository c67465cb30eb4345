// Stand-in for the TallaRen SDK's host interface: the platform's service addresses.
namespace TallaRen
{
	public interface IHost
	{
		string getOpen();

		string getPay();

		string getProduct();

		string getSns();

		string getUser();
	}
}
