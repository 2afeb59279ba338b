// Stand-in for the maker's licence decoder, whose algorithm cannot be had. It refuses every
// code: DeText returns -1 for any input, so Main.checkRegister always fails and the start stops
// at the licence check.
namespace ZenteRia
{
    public class GenerateRegisterCode
    {
        /// <summary>
        /// The original decodes the authorization for the register code: a negative result is an
        /// invalid code, otherwise the value goes to ServerInfo.IsExpired.
        /// </summary>
        public int DeText(string registerCode, string authorization)
        {
            return -1;
        }
    }
}
