/*
 * Fills a transfer out from another one as a new draft: today's date, Draft status, the same from
 * and to ids, reference and comments, and a fresh list of lines.
 */
using Xamarin.Forms;
using LorroTix.Enumerations;
using LorroTix.Models;
using System.Collections.ObjectModel;
using System;

namespace LorroTix.Extensions
{
    public static class TransferOutExtensions
    {
        /// <summary>
        /// Unlike the sale extensions, no products list is needed: each line reuses the source
        /// line's Product and Batch objects.
        /// </summary>
        public static void Populate(this TransferOut transferOut, TransferOut source)
        {
            transferOut.FromId = source.FromId;
            transferOut.Date = DateTime.Now.Date;
            transferOut.Reference = source.Reference;
            transferOut.ToId = source.ToId;
            transferOut.Comments = source.Comments;
            transferOut.Status = TransferOutStatus.Draft;
            // Replacing the collection drops any lines already on the target; the target's Id is
            // not assigned.
            transferOut.TransferOutDetails = new ObservableCollection<TransferOutDetail>();

            foreach (var sourceDetail in source.TransferOutDetails)
            {
                var detail = new TransferOutDetail
                {
                    ProductId = sourceDetail.ProductId,
                    BatchId = sourceDetail.BatchId,
                    Product = sourceDetail.Product,
                    Batch = sourceDetail.Batch,
                    Description = sourceDetail.Description,
                    Quantity = sourceDetail.Quantity,
                    QuantityCalculation = sourceDetail.QuantityCalculation,
                    SerialNumber = sourceDetail.SerialNumber
                };
                transferOut.TransferOutDetails.Add(detail);
            }
        }
    }
}
