/*
 * Declares callback delegates for the Amazon IAP responses: product data, purchase updates, user
 * data and purchase. It also declares IDelegator, whose implementers run a success path, with or
 * without a result dictionary, or an error path given an AmazonException.
 */
using System.Collections.Generic;

namespace com.amazon.device.iap.cpt
{
    public delegate void GetProductDataResponseDelegate(GetProductDataResponse eventName);
    public delegate void GetPurchaseUpdatesResponseDelegate(GetPurchaseUpdatesResponse eventName);
    public delegate void GetUserDataResponseDelegate(GetUserDataResponse eventName);
    public delegate void PurchaseResponseDelegate(PurchaseResponse eventName);

    public interface IDelegator
    {
        void ExecuteSuccess();

        void ExecuteSuccess(Dictionary<string, object> objDict);

        void ExecuteError(AmazonException e);
    }
}
