/*
 * Plain data record for a region, with id, type, name, parent id, zip code and full name.
 */
namespace Kingdee.StockTactics
{
    public class Area 
    {
        public int FID { get; set; }
        public int FType { get; set; }
        public string FName { get; set; }
        public int FParentID { get; set; }
        public string FZipCode { get; set; }
        public string FFullName { get; set; }
    }
}
