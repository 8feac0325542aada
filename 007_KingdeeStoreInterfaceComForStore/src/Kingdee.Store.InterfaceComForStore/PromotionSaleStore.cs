/*
 * Wraps an AddGiftForStore object behind a COM-callable class. The caller first passes a property
 * string to SetAddGiftForStoreObj, which creates the wrapped object and records a status code that
 * ConnectDataBaseSuccess returns. After that, AddItem, AddVipIDAndShopID and GetGift forward to
 * the wrapped object; until it exists they do nothing, and GetGift returns an empty string.
 * UrlEncode and UrlDecode are separate helpers over HttpUtility.
 */
using System;
using System.Windows.Forms ;
using System.Security.Permissions ;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic;
using Kingdee.Store.PromotionServiceForStore ;


namespace Kingdee.Store.InterfaceComForStore
{
    /// <summary>
    /// The three GUIDs in ComClass repeat ClassId, InterfaceId and EventsId below, in that order.
    /// </summary>
    [Guid("d4699c93-0968-4bfa-af97-68389d7142ea"),
    ClassInterface(ClassInterfaceType.None),
    Microsoft.VisualBasic.ComClass("d4699c93-0968-4bfa-af97-68389d7142ea", "70e8b711-577e-475b-a60b-b0569facfbd9", "05a24b23-64b8-4841-9991-c61773842b98")]
    public class PromotionSaleStore : PromotionSaleStore._PromotionSaleStore
	{
        #region COM GUIDs
        /* These  GUIDs provide the COM identity for this class 
           and its COM interfaces. If you change them, existing 
           clients will no longer be able to access the class.
        */
        public const string ClassId = "d4699c93-0968-4bfa-af97-68389d7142ea";
        public const string InterfaceId = "70e8b711-577e-475b-a60b-b0569facfbd9";
        public const string EventsId = "05a24b23-64b8-4841-9991-c61773842b98";
        #endregion

        /// <summary>
        /// COM clients call these members late-bound by DispId, so changing the numbers breaks
        /// existing callers.
        /// </summary>
        [Guid("70e8b711-577e-475b-a60b-b0569facfbd9"),
        ComVisible(true)]
        public interface _PromotionSaleStore
        {
            [DispId(1)]
            int ConnectDataBaseSuccess { [DispId(1)] get; }    //connect success

            [DispId(2)]
            void SetAddGiftForStoreObj(string sPropsString);

            [DispId(3)]
            void AddItem(string itemID, string barCode, string price, string qty, string level, string storeID, string buyTime);

            [DispId(4)]
            string GetGift();

            [DispId(5)]
            void AddVipIDAndShopID(int vipid, int shopid, string cardnumber);
	
            [DispId(6)]	
            string UrlEncode(string strInput);
		
            [DispId(7)]	
            string UrlDecode(string strInput);
        }

        //isConnectSuccess
        //0 not connect
        //1 success
        //-1 error

        private AddGiftForStore addGiftForStoreObj;

        /// <summary>
        /// Stays 0 until SetAddGiftForStoreObj runs; it becomes 1 on success and -1 if construction
        /// throws.
        /// </summary>
        private int isConnectStatus;

		//connect success
		public int ConnectDataBaseSuccess
		{
			get{ return this.isConnectStatus;}
		}
		
		//props
		public void SetAddGiftForStoreObj(string sPropsString)
		{
			try 
			{
                // A later call keeps the first object and ignores the new property string, but
                // still sets the status to 1.
                if (addGiftForStoreObj == null)
                {
                    addGiftForStoreObj = new AddGiftForStore(sPropsString);
                }
                this.isConnectStatus = 1;
			} 
			catch (Exception ex) 
			{
				// Shows a modal dialog, so the COM call blocks until the user closes it. The field
				// stays null, so calling again retries construction.
				MessageBox.Show(ex.ToString (),"提示");
                this.isConnectStatus = -1;
			}
		}
		public void AddItem(string itemID, string barCode, string price, string qty, string level, string storeID, string buyTime)
		{		
            if (!Information.IsNothing(addGiftForStoreObj))
            {
                addGiftForStoreObj.AddItem(itemID, barCode, price, qty, level, storeID, buyTime);
            }

		}
		
		public string GetGift()
		{
            // Callers receive an empty string, not null, when no wrapped object exists.
            string returnValue = "";

			if(!Information.IsNothing (addGiftForStoreObj))
			{				
                returnValue = addGiftForStoreObj.GetGift();
			}

            return returnValue;
		}

        public void AddVipIDAndShopID(int vipid, int shopid, string cardnumber)
        {
            if (!Information.IsNothing(addGiftForStoreObj))
            {
                addGiftForStoreObj.AddVipIDAndShopID(vipid, shopid, cardnumber);
            } 
        }

        public string UrlEncode(string strInput)
        {
            // Spaces are encoded as '+', and null input returns null.
            return System.Web.HttpUtility.UrlEncode(strInput);
        }

        public string UrlDecode(string strInput)
        {
            return System.Web.HttpUtility.UrlDecode(strInput);
        }
	}

  
}
