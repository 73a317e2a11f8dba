/*
 * One template record: an integer id and its display name, with no change notification.
 */
namespace AutoWriteTechnic.Model
{
    //模板
    public class PTecCategory
    {
        public int CategoryID { get; set; }

        public string CategoryName { get; set; }
    }
}
