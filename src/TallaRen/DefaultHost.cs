/*
 * Supplies fixed host:port strings through explicit IHost members, which callers can only reach
 * through an IHost reference.
 */
namespace TallaRen
{
    public class DefaultHost : IHost
    {
        string IHost.getOpen()
        {
            return "testvsopen.gameplatform.example:6003";
        }

        string IHost.getPay()
        {
            return "testvspay.gameplatform.example:6003";
        }

        string IHost.getProduct()
        {
            // The product host is an empty string here, unlike the other four hosts.
            return string.Empty;
        }

        string IHost.getSns()
        {
            return "testsns.gameplatform.example:6003";
        }

        string IHost.getUser()
        {
            return "testvsuser.gameplatform.example:6003";
        }
    }
}
