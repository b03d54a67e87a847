using Fusillade;
using Newtonsoft.Json;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.SQLLIteDB;
using SQLite;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Linq;
using System.Net.Http;
using LorroTix.Extensions;
using System.Collections.Generic;
using ReturnType = LorroTix.Enumerations.ReturnType;

namespace LorroTix.Services
{
    /// <summary>
    /// Holds no per-call state. Every remote method creates its own CancellationTokenSource, and
    /// the local methods share the static connection.
    /// </summary>
    class ProductService : IProductService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Static, so every ProductService instance reads and writes through the same connection.
        /// Each constructor call replaces it with whatever the platform's ISQLConnection returns at
        /// that moment.
        /// </summary>
        private static SQLiteConnection _db;
        /// <summary>
        /// Per-instance manager for the product endpoint. Its api property supplies the call
        /// builder, and its runningTasks collection receives each request's task Id paired with the
        /// token source that can cancel it.
        /// </summary>
        private readonly ApiManager<IProductEndPoint> productEndPoint;
        public ProductService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            productEndPoint = new ApiManager<IProductEndPoint>();
            // The SQLite connection comes from Xamarin.Forms' DependencyService rather than the
            // constructor arguments, so the platform project must register an ISQLConnection
            // implementation before this service is built.
            _db = DependencyService.Get<ISQLConnection>().GetConnection();
        }

        /// <summary>
        /// Requests one page of products for the active company and branch. The page number, page
        /// size, sort column, sort direction and filter text are passed through to the endpoint
        /// unchanged, and the repository unwraps the reply as a paginated list.
        /// </summary>
        public async Task<ResponseModel<Product>> GetAllProduct(int page, int pageSize, string orderBy, bool ascsorting, string filter)
        {
            var source = new CancellationTokenSource();
            // Priority.UserInitiated is the Fusillade priority used by every call here, so product
            // requests are queued as foreground work rather than background fetches.
            var task = productEndPoint.RemoteRequestAsync(productEndPoint.api.GetApi(Priority.UserInitiated).GetProductPaginated(page, pageSize, orderBy, ascsorting, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, filter, source.Token));
            // Stores the token source under the Id of the request task, so the source that can
            // cancel this request is reachable through the endpoint manager once the method has
            // returned.
            productEndPoint.runningTasks.Add(task.Id, source);
            // The awaited repository call decides how the raw reply becomes a ResponseModel. This
            // method only chooses the paginated-list shape.
            return await _genericRepository.GetAsyncPaginatedList<Product>(task);
        }

        /// <summary>
        /// Sends a new product to the server and expects the saved product back as a single model
        /// (ReturnType.Model).
        /// </summary>
        public async Task<ResponseModel<Product>> AddProduct(Product model)
        {
            var source = new CancellationTokenSource();
            var task = productEndPoint.RemoteRequestAsync(productEndPoint.api.GetApi(Priority.UserInitiated).AddProduct(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, source.Token));
            productEndPoint.runningTasks.Add(task.Id, source);
            var reqJson = JsonConvert.SerializeObject(model);
            // The request body is the model object passed to the endpoint call above. The
            // repository's PostAsync only reads the completed task.
            return await _genericRepository.PostAsync<Product>(task, ReturnType.Model);
        }

        /// <summary>
        /// Updates an existing product. model.Id is passed separately as the route key alongside
        /// the body, so the model must already carry the server id.
        /// </summary>
        public async Task<ResponseModel<Product>> EditProduct(Product model)
        {
            var source = new CancellationTokenSource();
            // The same model instance supplies both the body and the id, so an unsaved model whose
            // Id is still its default value targets that id.
            var task = productEndPoint.RemoteRequestAsync(productEndPoint.api.GetApi(Priority.UserInitiated).EditProduct(model, model.Id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, source.Token));
            productEndPoint.runningTasks.Add(task.Id, source);
            var reqJson = JsonConvert.SerializeObject(model);
            return await _genericRepository.PutAsync<Product>(task, ReturnType.Model);
        }

        /// <summary>
        /// Asks the server for a proposed product number. The reply is read through
        /// GetJsonResultAsync, which unwraps it differently from the typed GetAsync used elsewhere.
        /// </summary>
        public async Task<ResponseModel<Product>> GetProposedNumber()
        {
            var source = new CancellationTokenSource();
            var task = productEndPoint.RemoteRequestAsync(productEndPoint.api.GetApi(Priority.UserInitiated).GetProposedNumber(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, source.Token));
            productEndPoint.runningTasks.Add(task.Id, source);
            return await _genericRepository.GetJsonResultAsync<Product>(task);
        }

        /// <summary>
        /// Fetches the series values as strings for the active company and branch.
        /// </summary>
        public async Task<ResponseModel<string>> GetSeries()
        {
            var source = new CancellationTokenSource();
            var task = productEndPoint.RemoteRequestAsync(productEndPoint.api.GetApi(Priority.UserInitiated).GetSeries(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, source.Token));
            productEndPoint.runningTasks.Add(task.Id, source);
            // Unlike the other reads, this one is unwrapped through PostAsync with
            // ReturnType.ModelList, so the result arrives in the response's list rather than as a
            // single model.
            return await _genericRepository.PostAsync<string>(task, ReturnType.ModelList);
        }

        /// <summary>
        /// Loads one product by the Id of the supplied model. No other field of the model is used.
        /// </summary>
        public async Task<ResponseModel<Product>> GetProduct(Product model)
        {
            var source = new CancellationTokenSource();
            var task = productEndPoint.RemoteRequestAsync(productEndPoint.api.GetApi(Priority.UserInitiated).GetProduct(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, model.Id, source.Token));
            productEndPoint.runningTasks.Add(task.Id, source);
            return await _genericRepository.GetAsync<Product>(task);
        }

        /// <summary>
        /// Gets the sale price of product Id for a currency and date. customerId may be null, and
        /// it is forwarded as-is for the endpoint to treat as no customer.
        /// </summary>
        public async Task<ResponseModel<SalePrice>> GetProductsSalePrice(int Id, int currencyId, DateTime date, int? customerId)
        {
            var source = new CancellationTokenSource();
            var task = productEndPoint.RemoteRequestAsync(productEndPoint.api.GetApi(Priority.UserInitiated).GetProductSalePrice(Id, currencyId, date, customerId, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, source.Token));
            productEndPoint.runningTasks.Add(task.Id, source);
            return await _genericRepository.GetAsync<SalePrice>(task);
        }

        /// <summary>
        /// Gets the packing barcodes of the given product, returned as a list of Product entries
        /// rather than a dedicated barcode type.
        /// </summary>
        public async Task<ResponseModel<Product>> GetPackingsBarcode(Product model)
        {
            var source = new CancellationTokenSource();
            var task = productEndPoint.RemoteRequestAsync(productEndPoint.api.GetApi(Priority.UserInitiated).GetPackingsBarcode(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, model.Id, source.Token));
            productEndPoint.runningTasks.Add(task.Id, source);
            return await _genericRepository.GetAsyncList<Product>(task);
        }

        /// <summary>
        /// Searches HS codes by filter text. The literal true is a fixed flag argument of the
        /// endpoint, sent with every search.
        /// </summary>
        public async Task<ResponseModel<HSCode>> GetHSCode(string filter)
        {
            var source = new CancellationTokenSource();
            var task = productEndPoint.RemoteRequestAsync(productEndPoint.api.GetApi(Priority.UserInitiated).GetHSCode(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, true, filter, source.Token));
            productEndPoint.runningTasks.Add(task.Id, source);
            return await _genericRepository.GetAsyncList<HSCode>(task);
        }

        /// <summary>
        /// Deletes the product with this server id and returns whatever the repository's
        /// DeleteAsync extracts from the reply.
        /// </summary>
        public async Task<ResponseModel<Product>> DeleteProduct(int id)

        {
            var source = new CancellationTokenSource();
            var task = productEndPoint.RemoteRequestAsync(productEndPoint.api.GetApi(Priority.UserInitiated).DeleteProduct(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, source.Token));
            productEndPoint.runningTasks.Add(task.Id, source);
            return await _genericRepository.DeleteAsync<Product>(task);
        }

        /// <summary>
        /// Loads the assembly details of the given product as a single Product.
        /// </summary>
        public async Task<ResponseModel<Product>> GetProductAssembly(Product model)
        {
            var source = new CancellationTokenSource();
            var task = productEndPoint.RemoteRequestAsync(productEndPoint.api.GetApi(Priority.UserInitiated).GetProductAssemblies(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, model.Id, source.Token));
            productEndPoint.runningTasks.Add(task.Id, source);
            return await _genericRepository.GetAsync<Product>(task);
        }


        /// <summary>
        /// Loads the assembly expense data of the given product, again read as a single Product.
        /// </summary>
        public async Task<ResponseModel<Product>> GetProductAssemblyExpense(Product model)
        {
            var source = new CancellationTokenSource();
            var task = productEndPoint.RemoteRequestAsync(productEndPoint.api.GetApi(Priority.UserInitiated).GetProductAssemblyExpense(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, model.Id, source.Token));
            productEndPoint.runningTasks.Add(task.Id, source);
            return await _genericRepository.GetAsync<Product>(task);
        }

        /// <summary>
        /// Pages through the variants of product id with the same paging, sorting and filter
        /// arguments as GetAllProduct, plus the parent id placed between the branch and the filter.
        /// </summary>
        public async Task<ResponseModel<Product>> GetAllProductsVaraiant(int id, int page, int pageSize, string orderBy, bool ascsorting, string filter)
        {
            var source = new CancellationTokenSource();
            var task = productEndPoint.RemoteRequestAsync(productEndPoint.api.GetApi(Priority.UserInitiated).GetProductVariants(page, pageSize, orderBy, ascsorting, _settingsService.ActiveCompanySetting,
                    _settingsService.BranchIdSetting, id, filter, source.Token));
            productEndPoint.runningTasks.Add(task.Id, source);
            return await _genericRepository.GetAsyncPaginatedList<Product>(task);
        }
        /// <summary>
        /// Lists the custom fields defined for products in the active company and branch.
        /// </summary>
        public async Task<ResponseModel<CustomField>> GetCustomFields()
        {
            var source = new CancellationTokenSource();
            var task = productEndPoint.RemoteRequestAsync(productEndPoint.api.GetApi(Priority.UserInitiated).GetProductCustomFields(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, source.Token));
            productEndPoint.runningTasks.Add(task.Id, source);
            return await _genericRepository.GetAsyncList<CustomField>(task);
        }

        /// <summary>
        /// Fetches the product default values, unwrapped as a list of Product.
        /// </summary>
        public async Task<ResponseModel<Product>> GetProductDefault()
        {
            var source = new CancellationTokenSource();
            var task = productEndPoint.RemoteRequestAsync(productEndPoint.api.GetApi(Priority.UserInitiated).GetProductDefault(_settingsService.ActiveCompanySetting,
                _settingsService.BranchIdSetting, source.Token));
            productEndPoint.runningTasks.Add(task.Id, source);
            return await _genericRepository.GetAsyncList<Product>(task);
        }

        /// <summary>
        /// Lists the products offered for inventory work in the active company and branch.
        /// </summary>
        public async Task<ResponseModel<Product>> GetProductsForInventory()
        {
            var source = new CancellationTokenSource();
            var task = productEndPoint.RemoteRequestAsync(productEndPoint.api.GetApi(Priority.UserInitiated).GetProductsForInventory(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, source.Token));
            productEndPoint.runningTasks.Add(task.Id, source);
            return await _genericRepository.GetAsyncList<Product>(task);
        }
        /// <summary>
        /// Gets the last price this customer paid for the product. productid is nullable and is
        /// sent as given.
        /// </summary>
        public async Task<ResponseModel<LastSellingPriceTuple>> GetProductLastSellingPrice(int? productid, int customerid)
        {
            var source = new CancellationTokenSource();
            var task = productEndPoint.RemoteRequestAsync(productEndPoint.api.GetApi(Priority.UserInitiated).GetProductLastSellingPrice(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, productid, customerid, source.Token));
            productEndPoint.runningTasks.Add(task.Id, source);
            return await _genericRepository.GetAsync<LastSellingPriceTuple>(task);
        }
        /// <summary>
        /// Reads stock of a product in one warehouse. batchid is nullable for products tracked
        /// without batches.
        /// </summary>
        public async Task<ResponseModel<ProductStock>> GetProductStock(int? productid, int warehouseid, int? batchid)
        {
            var source = new CancellationTokenSource();
            var task = productEndPoint.RemoteRequestAsync(productEndPoint.api.GetApi(Priority.UserInitiated).GetProductStock(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, productid,
                warehouseid, batchid, source.Token));
            productEndPoint.runningTasks.Add(task.Id, source);
            return await _genericRepository.GetAsync<ProductStock>(task);
        }
        /// <summary>
        /// Asks the server whether a serial number is valid for the product in the given warehouse,
        /// returning a SerialNumberResult.
        /// </summary>
        public async Task<ResponseModel<SerialNumberResult>> ValidateSerialNumber(int productid, int warehouseid, string serialNumber)
        {
            var source = new CancellationTokenSource();
            var task = productEndPoint.RemoteRequestAsync(productEndPoint.api.GetApi(Priority.UserInitiated).ValidateSerialNumber(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, productid,
                warehouseid, serialNumber, source.Token));
            productEndPoint.runningTasks.Add(task.Id, source);
            return await _genericRepository.GetAsync<SerialNumberResult>(task);
        }

        /// <summary>
        /// Gets the products changed since filter.Start. Only the Start field of the filter is
        /// used; any end date it carries is ignored.
        /// </summary>
        public async Task<ResponseModel<Product>> GetProductsByDate(FilterModel filter)
        {
            var source = new CancellationTokenSource();
            var task = productEndPoint.RemoteRequestAsync(productEndPoint.api.GetApi(Priority.UserInitiated).Updated(filter.Start, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, source.Token));
            productEndPoint.runningTasks.Add(task.Id, source);
            return await _genericRepository.GetAsyncList<Product>(task);
        }
        /// <summary>
        /// Synchronises local SQLite with products changed on the server since model.Start. New
        /// products are inserted; known ones are updated. For known products, the stored images and
        /// sale and purchase taxes are removed first, then the server's child rows are inserted for
        /// every product.
        /// </summary>
        public async Task Pull(FilterModel model)
        {
            // The remote call completes before anything is written, so a failed request leaves the
            // local tables untouched.
            var resultUpdated = await GetProductsByDate(model);
            try
            {
                // Converts the server models into SQLite entity objects. These entities are what
                // get inserted or updated; their child collections are taken from the server
                // models further down.
                var entityData = resultUpdated.ModelList.Convert<LorroTix.SQLLIteDB.Entity.Product, Product>();
                var addList = new List<LorroTix.SQLLIteDB.Entity.Product>();
                var addListProductImages = new List<SQLLIteDB.Entity.ProductImage>();
                var addListProductSaleTax = new List<SQLLIteDB.Entity.ProductSaleTax>();
                var addListProductPurchaseTax = new List<SQLLIteDB.Entity.ProductPurchaseTax>();
                var updateList = new List<LorroTix.SQLLIteDB.Entity.Product>();
                // An empty change list means the pull writes nothing at all.
                if (resultUpdated.ModelList != null && resultUpdated.ModelList.Count > 0)
                {

                    foreach (var item in entityData)
                    {
                        // A local product is matched by Id alone, while the child-row lookups
                        // below also require the current company id.
                        var localModel = _db.Table<LorroTix.SQLLIteDB.Entity.Product>().FirstOrDefault(x => x.Id == item.Id);
                        // These three queries are not run here; each runs when its foreach below
                        // enumerates it, which happens only on the update branch.
                        var productImages = _db.Table<SQLLIteDB.Entity.ProductImage>().Where(x => x.CompanyId == _settingsService.CompanyIdSetting && x.ProductId == item.Id);
                        var productSaleTax = _db.Table<SQLLIteDB.Entity.ProductSaleTax>().Where(x => x.CompanyId == _settingsService.CompanyIdSetting && x.ProductId == item.Id);
                        var productPurchaseTax = _db.Table<SQLLIteDB.Entity.ProductPurchaseTax>().Where(x => x.CompanyId == _settingsService.CompanyIdSetting && x.ProductId == item.Id);
                        // A product absent locally is queued for insert. Its child rows have
                        // nothing to clear, so none are deleted.
                        if (localModel == null)
                        {
                            item.CompanyId = _settingsService.CompanyIdSetting;
                            addList.Add(item);
                        }
                        else
                        {
                            // Each Delete removes every image row with this ProductId, not just
                            // the matched one. For example, product 7 with two stored images loses
                            // both on the first pass, and the three images the server sends are
                            // inserted later.
                            foreach (var itemImage in productImages)
                            {
                                try
                                {
                                    _db.Table<SQLLIteDB.Entity.ProductImage>().Delete(x => x.ProductId == itemImage.ProductId);
                                }
                                catch (Exception)
                                {

                                }

                            }
                            foreach (var itemSaleTax in productSaleTax)
                            {
                                try
                                {
                                    _db.Table<SQLLIteDB.Entity.ProductSaleTax>().Delete(x => x.ProductId == itemSaleTax.ProductId);
                                }
                                catch (Exception)
                                {

                                }

                            }
                            foreach (var itemPurchaseTax in productPurchaseTax)
                            {
                                try
                                {
                                    _db.Table<SQLLIteDB.Entity.ProductPurchaseTax>().Delete(x => x.ProductId == itemPurchaseTax.ProductId);
                                }
                                catch (Exception)
                                {

                                }

                            }
                            // Existing products are stamped with the current company before the
                            // bulk update, just like new ones.
                            item.CompanyId = _settingsService.CompanyIdSetting;
                            updateList.Add(item);
                        }
                        // Looks the server model up again by Id, because the images and taxes are
                        // read from the server model rather than the converted entity.
                        var modelProduct = resultUpdated.ModelList.Where(a => a.Id == item.Id).FirstOrDefault();
                        // A null collection adds nothing for this product. An empty one also adds
                        // nothing, and for a known product its old rows are already gone.
                        if (modelProduct.ProductImages!=null)
              {
                            addListProductImages.AddRange(modelProduct.ProductImages.Convert<SQLLIteDB.Entity.ProductImage, ProductImage>());
                        }
                        if (modelProduct.PurchaseTaxes!=null)
                        {
                            addListProductPurchaseTax.AddRange(modelProduct.PurchaseTaxes.Convert<SQLLIteDB.Entity.ProductPurchaseTax, ProductPurchaseTax>());
                        }
                        if (modelProduct.SaleTaxes!=null)
                        {
                            addListProductSaleTax.AddRange(modelProduct.SaleTaxes.Convert<SQLLIteDB.Entity.ProductSaleTax, ProductSaleTax>());
                        }
                    }

                    // Child rows gather from many products, so the company id is stamped on all of
                    // them in one pass before insertion.
                    addListProductImages.ForEach(x => x.CompanyId = _settingsService.CompanyIdSetting);
                    addListProductPurchaseTax.ForEach(x => x.CompanyId = _settingsService.CompanyIdSetting);
                    addListProductSaleTax.ForEach(x => x.CompanyId = _settingsService.CompanyIdSetting);

                    // The true argument to sqlite-net's InsertAll and UpdateAll runs each batch in
                    // its own transaction, so each list is committed all or nothing. The five
                    // batches are separate transactions.
                    if (addList.Count > 0)
                    {
                        _db.InsertAll(addList.AsEnumerable(), true);
                    }
                    if (updateList.Count > 0)
                    {
                        // Existing products are replaced field by field from the server entity,
                        // matched on their primary key.
                        _db.UpdateAll(updateList.AsEnumerable(), true);
                    }
                    // Child rows are inserted only after their parent products exist, and only
                    // after the old rows were deleted in the loop above.
                    if (addListProductImages.Count>0)
                    {
                        _db.InsertAll(addListProductImages.AsEnumerable(), true);

                    }
                    if (addListProductSaleTax.Count>0)
                    {
                        _db.InsertAll(addListProductSaleTax.AsEnumerable(), true);
                    }
                    if (addListProductPurchaseTax.Count>0)
                    {
                        _db.InsertAll(addListProductPurchaseTax.AsEnumerable(), true);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Records one product locally as synced. A null model does nothing.
        /// </summary>
        public void Save(Product model)
        {
            if (model != null)
            {
                var entityProduct = model.Convert<LorroTix.SQLLIteDB.Entity.Product, Product>();
                var localModel = _db.Table<LorroTix.SQLLIteDB.Entity.Product>().FirstOrDefault(x => x.Id == model.Id);
                // A new product is inserted with all its converted fields, marked IsSync with the
                // current UTC time.
                if (localModel == null)
                {
                    entityProduct.CompanyId = _settingsService.CompanyIdSetting;
                    entityProduct.IsSync = true;
                    entityProduct.SyncDate = DateTime.UtcNow;
                    _db.Insert(entityProduct);
                }
                else
                {
                    // For a product already stored, only CompanyId, IsSync and SyncDate change.
                    // The remaining fields of the passed model are not copied onto the stored row.
                    localModel.CompanyId = _settingsService.CompanyIdSetting;
                    localModel.IsSync = true;
                    localModel.SyncDate = DateTime.UtcNow;
                    _db.Update(localModel);
                }
            }
        }

        /// <summary>
        /// Builds the product picker list for sales from local SQLite only. The ResponseModel is
        /// new, and only ModelList is filled.
        /// </summary>
        public async Task<ResponseModel<Product>> GetProductForSale(string filter = null)
        {
            ResponseModel<Product> response = new ResponseModel<Product>();
            // Keeps active, for-sale, non-opening products of the current company. Variants
            // lacking a base product or base variant id are excluded. When filter is non-null, the
            // name must contain it case-insensitively, so "pen" matches "Open Box" and an empty
            // string matches everything. At most 25 rows come back, each with its sale taxes
            // loaded by a separate query per product and a tax lookup per tax row.
            response.ModelList = _db.Table<LorroTix.SQLLIteDB.Entity.Product>()
                .Where(x => x.CompanyId == _settingsService.CompanyIdSetting && x.IsOpening == false
                && x.IsForSale && x.IsActive == true
                && !(x.ProductType == ProductType.ProductVariant && x.BaseProductId == null)
                && !(x.ProductType == ProductType.ProductVariant && x.BaseVariantId == null)
                && (filter==null|| x.Name.ToLower().Contains(filter.ToLower()))).Take(25).Select(x => new Product
                {
                    Code = x.Code,
                    Name = x.Name,
                    Id = x.Id,
                    SalePrice = x.SalePrice,
                    IsOpening = false,
                    Symbol = x.Symbol,
                    PurchasePrice = x.PurchasePrice,
                    MaximumRetailPrice = x.MaximumRetailPrice,
                    HasBatch = x.HasBatch,
                    BasePackingId = x.BasePackingId,
                    BaseProductId = x.BaseProductId,
                    ConversionFactor = x.ConversionFactor,
                    HasSerialNumber = x.HasSerialNumber,
                    IsMrpExclusiveTax = x.IsMRPExclusiveTax,
                    FractionalUnit = x.FractionalUnit,
                    Description = x.Description,
                    SaleTaxes = _db.Table<SQLLIteDB.Entity.ProductSaleTax>()
                    .Where(y => y.CompanyId == _settingsService.CompanyIdSetting && y.ProductId == x.Id)
                    .Select(z => new ProductSaleTax
                    {
                        Id = z.Id,
                        ProductId = z.ProductId,
                        TaxId = z.TaxId,
                        Tax = _db.Table<SQLLIteDB.Entity.Tax>().Where(y => y.CompanyId == _settingsService.CompanyIdSetting && y.Id == z.TaxId).FirstOrDefault(q => q.Id == z.TaxId).Convert<Tax, LorroTix.SQLLIteDB.Entity.Tax>(),
                        Sort = z.Sort,
                        AppliedOn = z.AppliedOn
                    }).ToObservableCollection()
                }).ToList();
            return response;
        }
        /// <summary>
        /// The purchase counterpart of GetProductForSale: it reads local rows only and caps results
        /// at 25.
        /// </summary>
        public async Task<ResponseModel<Product>> GetProductForPurchase(string filter = null)
        {
            ResponseModel<Product> response = new ResponseModel<Product>();
            // Uses the same filter with IsForPurchase instead of IsForSale. The projection
            // attaches purchase taxes instead of sale taxes and does not copy ConversionFactor.
            response.ModelList = _db.Table<LorroTix.SQLLIteDB.Entity.Product>()
                .Where(x => x.CompanyId == _settingsService.CompanyIdSetting && x.IsOpening == false && x.IsForPurchase && x.IsActive == true
                && !(x.ProductType == ProductType.ProductVariant && x.BaseProductId == null) &&
                !(x.ProductType == ProductType.ProductVariant && x.BaseVariantId == null) && (filter==null|| x.Name.ToLower().Contains(filter.ToLower()))).Take(25).Select(x => new Product
                {
                    Code = x.Code,
                    Name = x.Name,
                    Id = x.Id,
                    SalePrice = x.SalePrice,
                    IsOpening = false,
                    Symbol = x.Symbol,
                    PurchasePrice = x.PurchasePrice,
                    HasBatch = x.HasBatch,
                    BasePackingId = x.BasePackingId,
                    BaseProductId = x.BaseProductId,
                    HasSerialNumber = x.HasSerialNumber,
                    MaximumRetailPrice = x.MaximumRetailPrice,
                    IsMrpExclusiveTax = x.IsMRPExclusiveTax,
                    FractionalUnit = x.FractionalUnit,
                    Description = x.Description,
                    PurchaseTaxes = _db.Table<SQLLIteDB.Entity.ProductPurchaseTax>()
                    .Where(y => y.CompanyId == _settingsService.CompanyIdSetting && y.ProductId == x.Id)
                    .Select(z => new ProductPurchaseTax
                    {
                        Id = z.Id,
                        ProductId = z.ProductId,
                        TaxId = z.TaxId,
                        Tax = _db.Table<SQLLIteDB.Entity.Tax>().Where(y => y.CompanyId == _settingsService.CompanyIdSetting && y.Id == z.TaxId).FirstOrDefault(q => q.Id == z.TaxId).Convert<Tax, LorroTix.SQLLIteDB.Entity.Tax>(),
                        Sort = z.Sort,
                        AppliedOn = z.AppliedOn
                    }).ToObservableCollection()
                }).ToList();
            return response;
        }

        /// <summary>
        /// Returns every locally stored product of the current company, with no active, opening or
        /// name filter and no 25-row cap.
        /// </summary>
        public async Task<ResponseModel<Product>> GetProducts()
        {
            ResponseModel<Product> response = new ResponseModel<Product>();
            // Unlike the sale and purchase lists, this copies BaseVariantId and the stored
            // IsOpening flag, and loads both tax lists. That means two child queries per product
            // plus one tax lookup per tax row.
            response.ModelList = _db.Table<LorroTix.SQLLIteDB.Entity.Product>()
                .Where(x => x.CompanyId == _settingsService.CompanyIdSetting).Select(x => new Product
                {
                    Code = x.Code,
                    Name = x.Name,
                    Id = x.Id,
                    BaseProductId = x.BaseProductId,
                    BaseVariantId = x.BaseVariantId,
                    SalePrice = x.SalePrice,
                    IsOpening = x.IsOpening,
                    Symbol = x.Symbol,
                    PurchasePrice = x.PurchasePrice,
                    MaximumRetailPrice = x.MaximumRetailPrice,
                    IsMrpExclusiveTax = x.IsMRPExclusiveTax,
                    FractionalUnit = x.FractionalUnit,
                    Description = x.Description,
                    HasBatch = x.HasBatch,
                    HasSerialNumber = x.HasSerialNumber,
                    PurchaseTaxes = _db.Table<SQLLIteDB.Entity.ProductPurchaseTax>()
                    .Where(y => y.CompanyId == _settingsService.CompanyIdSetting && y.ProductId == x.Id)
                    .Select(z => new ProductPurchaseTax
                    {
                        Id = z.Id,
                        ProductId = z.ProductId,
                        TaxId = z.TaxId,
                        Tax = _db.Table<SQLLIteDB.Entity.Tax>().Where(y => y.CompanyId == _settingsService.CompanyIdSetting && y.Id == z.TaxId).FirstOrDefault(q => q.Id == z.TaxId).Convert<Tax, LorroTix.SQLLIteDB.Entity.Tax>(),
                        Sort = z.Sort,
                        AppliedOn = z.AppliedOn
                    }).ToObservableCollection(),
                    SaleTaxes = _db.Table<SQLLIteDB.Entity.ProductSaleTax>()
                    .Where(y => y.CompanyId == _settingsService.CompanyIdSetting && y.ProductId == x.Id)
                    .Select(z => new ProductSaleTax
                    {
                        Id = z.Id,
                        ProductId = z.ProductId,
                        TaxId = z.TaxId,
                        Tax = _db.Table<SQLLIteDB.Entity.Tax>().Where(y => y.CompanyId == _settingsService.CompanyIdSetting && y.Id == z.TaxId).FirstOrDefault(q => q.Id == z.TaxId).Convert<Tax, LorroTix.SQLLIteDB.Entity.Tax>(),
                        Sort = z.Sort,
                        AppliedOn = z.AppliedOn
                    }).ToObservableCollection()
                }).ToList();
            return response;
        }

        /// <summary>
        /// Produces the catalogue list from local rows: all non-opening products of the current
        /// company, with no row cap.
        /// </summary>
        public async Task<ResponseModel<Product>> GetProductForCatelog()
        {
            ResponseModel<Product> response = new ResponseModel<Product>();
            // Copies CatalogContent and attaches each product's images, keeping only Id, ProductId
            // and ImageUrl from each image row. Taxes, batch and serial flags are not filled.
            response.ModelList = _db.Table<LorroTix.SQLLIteDB.Entity.Product>()
                .Where(x => x.CompanyId == _settingsService.CompanyIdSetting && x.IsOpening == false).Select(x => new Product
                {
                    Code = x.Code,
                    Name = x.Name,
                    Id = x.Id,
                    SalePrice = x.SalePrice,
                    IsOpening = false,
                    Symbol = x.Symbol,
                    PurchasePrice = x.PurchasePrice,
                    MaximumRetailPrice = x.MaximumRetailPrice,
                    IsMrpExclusiveTax = x.IsMRPExclusiveTax,
                    FractionalUnit = x.FractionalUnit,
                    CatalogContent = x.CatalogContent,
                    ProductImages = _db.Table<SQLLIteDB.Entity.ProductImage>()
                    .Where(y => y.CompanyId == _settingsService.CompanyIdSetting && y.ProductId == x.Id)
                    .Select(z => new ProductImage
                    {
                        Id=z.Id,
                        ProductId=z.ProductId,
                        ImageUrl=z.ImageUrl
                    }).ToObservableCollection()
                }).ToList();
            return response;
        }
    }
}
