/*
 * The account a self-stock service works for: the user name and password sent with each watch-list
 * request, and the most securities the list may hold.
 */
namespace Privotec.SelfStock.Domain
{
    public class SelfStockAuthDto
    {
        public string UserName { get; set; }

        public string PassWord { get; set; }

        public int SelfStockMaxCount { get; set; }
    }
}
