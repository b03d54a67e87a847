/*
 * Drives the inventory pages of the Xamarin.Forms app end to end through AppSession. Each test
 * signs in and seeds records on the server with Post, calling Sync where the phone must see them.
 * It then opens pages, waits with RunUntil until the view model has loaded, and types, chooses,
 * presses and taps menus by visible text or hint. It asserts on view model state, on records read
 * back from the server, or on MessagingCenter messages. The static Inventory class holds the
 * shared multi-page steps: adding lines, changing a line's quantity, entering serials, and adding
 * categories and warehouses through their forms.
 */
using System;
using System.IO;
using System.Linq;
using LorroTix.ViewModels;
using LorroTix.Views;
using Xamarin.Forms;
using Xunit;

namespace LorroTix.Tests
{
    /// <summary>Products and their categories, brands, warehouses, adjustment types, stock documents.</summary>
    public class InventoryTests
    {
        [Fact]
        public void ProductCategoryIsAddedRenamedAndDeleted()
        {
            AppSession.SignIn();
            AppSession.Open<ProductCategoryListView>("Product Categories");
            var list = Inventory.AddCategory("Tools");

            // The list holds only the category just added, so Single finds the row to open.
            AppSession.TapRow(list.ProductCategory.Single());
            var page = AppSession.WaitFor<ProductCategoryFormView>();
            // ProductCategory is null until the form has loaded, hence the null-conditional. The
            // new name is typed only once the loaded name shows.
            AppSession.RunUntil(() => ((ProductCategoryFormViewModel)page.BindingContext).ProductCategory?.Name == "Tools");
            AppSession.Type(page, "Product Category Name", "Hand tools");
            AppSession.Menu(page, "Save");
            // After Save, the view model is read again from the list page now shown rather than
            // reusing the one from AddCategory.
            list = (ProductCategoryListViewModel)AppSession.WaitFor<ProductCategoryListView>().BindingContext;
            AppSession.RunUntil(() => list.ProductCategory.Any(c => c.Name == "Hand tools"));

            // Index 0 is the only row. NoRecordExist then shows the list emptied.
            AppSession.RemoveLine(AppSession.Shown, list.ProductCategory, 0);
            AppSession.RunUntil(() => list.NoRecordExist);
        }

        [Fact]
        public void ProductIsAddedWithCategoryTaxSerialsAndCustomFieldThenEditedAndDeleted()
        {
            AppSession.SignIn();
            // The tax is kept so its server Id can be compared with the taxes saved on the
            // product. Its Rate of 17 yields the "GST (17%)" row text checked below.
            var gst = AppSession.Post("taxes", new { Name = "GST", Abbreviation = "GST", Rate = 17, In = true, Out = true, AccountInId = 1, AccountOutId = 1 }, company: true);
            // The custom field's single detail value of 3 is what the product ends up holding
            // after "Add Field", as asserted further down.
            AppSession.Post("CustomFields", new { Name = "Colour", CustomFieldDetails = new[] { new { Value = 3 } } }, company: true);
            AppSession.Post("Brands", new { Name = "Bosch" }, company: true);
            // Sync lets the phone's pickers offer the tax, custom field and brand just posted.
            AppSession.Sync();
            AppSession.Open<ProductCategoryListView>("Product Categories");
            Inventory.AddCategory("Tools");

            var listPage = AppSession.Open<ProductListView>("Products");
            var list = (ProductListViewModel)listPage.BindingContext;
            AppSession.Menu(listPage, "Add");
            var page = AppSession.WaitFor<ProductFormView>();
            var form = (ProductFormViewModel)page.BindingContext;
            // The form's tax and code lists load asynchronously, so nothing is typed until both
            // are non-null.
            AppSession.RunUntil(() => form.HSCodeList != null && form.SaleTaxList != null);
            foreach (var (hint, text) in new[] { ("Product Name", "Drill"), ("Code", "DR-1"), ("Sale Price", "120"), ("Purchase Price", "90") })
            {
                AppSession.Type(page, hint, text);
            }
            // Choose picks entries by their shown text: the unit "pcs", the category added above
            // and the brand posted.
            AppSession.Choose(page, "pcs");
            AppSession.Choose(page, "Tools");
            AppSession.Choose(page, "Bosch");
            AppSession.Press(page, "Has Serial Number");
            AppSession.Press(page, "Add Tax");
            AppSession.Press(page, "Add");
            // The rows the tax lists build; with a sale tax its button reads Change Tax, so Add Tax is then the purchase taxes' one.
            string Taxes(string list) => string.Join(" ", page.FindByName<Syncfusion.ListView.XForms.SfListView>(list).Descendants().OfType<Label>().Select(l => l.Text));
            // This waits for the sale tax row before pressing Add Tax again, so the second press
            // opens the purchase section.
            AppSession.RunUntil(() => Taxes("saleTaxesListView") == "GST (17%) - On Sale Price");
            AppSession.Press(page, "Add Tax");
            // The purchase tax section is the button's grandparent. Scoping the next Choose and
            // Press to it keeps them off the same-named "Purchase Price" and "Add" elsewhere on
            // the page.
            var purchaseTaxes = page.FindByName<Element>("SfPurchaseTaxButton").Parent.Parent;
            AppSession.Choose(purchaseTaxes, "Purchase Price");
            AppSession.Press(purchaseTaxes, "Add");
            AppSession.RunUntil(() => Taxes("purchaseTaxesListView") == "GST (17%) - On Purchase Price");
            AppSession.Choose(page, "Colour");
            AppSession.Press(page, "Add Field");
            AppSession.Menu(page, "Save");

            AppSession.WaitFor<ProductListView>();
            // SalePrice 120m shows the typed "120" was saved as a number.
            AppSession.RunUntil(() => list.Products.Any(p => p.Name == "Drill" && p.SalePrice == 120m));
            // Reads the product back from the server by its Id. Only Drill exists, so Single
            // holds.
            var saved = AppSession.Send(System.Net.Http.HttpMethod.Get, "products/" + list.Products.Single().Id, company: true);
            // Single on each tax list also proves exactly one sale tax and one purchase tax were
            // saved, both pointing at the GST posted at the start.
            Assert.Equal(((int)gst["Id"], (int)gst["Id"]), ((int)saved["SaleTaxes"].Single()["TaxId"], (int)saved["PurchaseTaxes"].Single()["TaxId"]));
            // The product is picked on a sale invoice's line, with its price.
            var invoices = AppSession.Open<SaleInvoiceListView>("Sale Invoices");
            AppSession.Menu(invoices, "Add");
            var invoicePage = AppSession.WaitFor<SaleInvoiceFormView>();
            var invoice = (SaleInvoiceFormViewModel)invoicePage.BindingContext;
            AppSession.Press(invoicePage, "Add Product Detail");
            var linePage = AppSession.WaitFor<SaleInvoiceDetailFormView>();
            var line = (SaleInvoiceDetailFormViewModel)linePage.BindingContext;
            // The line's product list fills only after the invoice page stops being busy. Count >
            // 0 ensures Drill can be chosen.
            AppSession.RunUntil(() => !invoice.IsBusy && line.ProductList?.Count > 0);
            AppSession.Choose(linePage, "Drill");
            // Picking the product copies its sale price, so the line reaches 120m from the product
            // saved above.
            AppSession.RunUntil(() => line.SaleInvoiceDetail.Price == 120m);

            list = (ProductListViewModel)AppSession.Open<ProductListView>("Products").BindingContext;
            AppSession.RunUntil(() => list.Products.Any(p => p.Name == "Drill"));
            AppSession.TapRow(list.Products.Single());
            page = AppSession.WaitFor<ProductFormView>();
            form = (ProductFormViewModel)page.BindingContext;
            // Edit mode, the loaded product and the category selection arrive separately, so all
            // three are awaited before any field is read.
            AppSession.RunUntil(() => form.PageTitle == "Edit Product" && form.Product?.Name == "Drill" && form.SelectedProductCategory != null);
            Assert.Equal(("DR-1", 90m, "pcs", "Bosch"), (form.Product.Code, form.Product.PurchasePrice, form.Product.Symbol, form.SelectedBrand.Name));
            Assert.True(form.Product.HasSerialNumber);
            Assert.Equal("Tools", form.SelectedProductCategory.Name);
            // The edit form rebuilds both tax lists with the same row text as when they were
            // added.
            Assert.Equal(("GST (17%) - On Sale Price", "GST (17%) - On Purchase Price"), (Taxes("saleTaxesListView"), Taxes("purchaseTaxesListView")));
            // The value 3 comes from the custom field detail posted at the start.
            Assert.Equal(3m, form.Product.CustomFieldValues.Single().Value);
            AppSession.Type(page, "Product Name", "Cordless drill");
            AppSession.Menu(page, "Save");

            list = (ProductListViewModel)AppSession.WaitFor<ProductListView>().BindingContext;
            AppSession.RunUntil(() => list.Products.Any(p => p.Name == "Cordless drill"));
            // Only one product exists, so index 0 deletes it.
            AppSession.RemoveLine(AppSession.Shown, list.Products, 0);

            // Deleted, it is no longer offered on a sale line once the phone syncs.
            AppSession.Sync();
            AppSession.Menu(AppSession.Open<SaleInvoiceListView>("Sale Invoices"), "Add");
            invoicePage = AppSession.WaitFor<SaleInvoiceFormView>();
            invoice = (SaleInvoiceFormViewModel)invoicePage.BindingContext;
            AppSession.Press(invoicePage, "Add Product Detail");
            linePage = AppSession.WaitFor<SaleInvoiceDetailFormView>();
            line = (SaleInvoiceDetailFormViewModel)linePage.BindingContext;
            // ProductList is only required to be non-null here, since after the delete it may hold
            // no products at all.
            AppSession.RunUntil(() => !invoice.IsBusy && line.ProductList != null);
            // The product box is the autocomplete whose DataSource is the line's own product list,
            // which separates it from other autocompletes on the page.
            var products = linePage.Descendants().OfType<Syncfusion.SfAutoComplete.XForms.SfAutoComplete>().Single(b => b.DataSource == line.ProductList);
            foreach (var name in new[] { "Drill", "Cordless drill" })
            {
                // Typed under either name it had on the phone, it is offered under neither.
                products.Text = name;
                Assert.DoesNotContain(products.Descendants().OfType<Label>(), l => l.Text == name);
            }
        }

        [Fact]
        public void ProductMadeInTheFormIsPickedOnATransferOutWithItsTaxAndASerialInStock()
        {
            AppSession.SignIn();
            AppSession.Post("taxes", new { Name = "GST", Rate = 17, In = true, Out = true, AccountInId = 1, AccountOutId = 1 }, company: true);
            AppSession.Sync();
            // Both warehouses are added through the form, and Main store is kept for the
            // adjustment posted below.
            var main = Inventory.Warehouses("Main store", "Back store").Warehouses.Single(w => w.Name == "Main store");
            var list = (ProductListViewModel)AppSession.Open<ProductListView>("Products").BindingContext;
            AppSession.Menu(AppSession.Shown, "Add");
            var productPage = AppSession.WaitFor<ProductFormView>();
            var product = (ProductFormViewModel)productPage.BindingContext;
            AppSession.RunUntil(() => product.HSCodeList != null && product.SaleTaxList != null);
            AppSession.Type(productPage, "Product Name", "Phone");
            AppSession.Type(productPage, "Sale Price", 80);
            AppSession.Press(productPage, "Has Serial Number");
            AppSession.Press(productPage, "Add Tax");
            AppSession.Press(productPage, "Add");
            // Count reaching 1 confirms the tax was added before Save, without reading the row
            // text.
            AppSession.RunUntil(() => product.Product.SaleTaxes.Count == 1);
            AppSession.Menu(productPage, "Save");
            list = (ProductListViewModel)AppSession.WaitFor<ProductListView>().BindingContext;
            AppSession.RunUntil(() => list.Products.Any(p => p.Name == "Phone"));
            // Two phones come into the main store on the web.
            AppSession.Post("InventoryAdjustments/SaveAndApprove", new
            {
                Date = DateTime.Today,
                InventoryAdjustmentDetails = new[] { new { ProductId = list.Products.Single().Id, WarehouseId = main.Id, Quantity = 2, SerialNumber = "EP-1001|EP-1002" } }
            });
            AppSession.Sync();

            // Opening Transfer Out after Sync lets the line page offer the phone with its tax and
            // both serials in Main store.
            AppSession.Open<LorroTix.Views.TransferOut.TransferOutListView>("Transfer Out");
            AppSession.Menu(AppSession.Shown, "Add");
            var page = AppSession.WaitFor<LorroTix.Views.TransferOut.TransferOutPostView>();
            AppSession.Choose(page, "Main store");
            AppSession.Press(page, "Add Product Detail");
            var linePage = AppSession.WaitFor<LorroTix.Views.TransferOut.TransferOutDetailPostView>();
            var line = (TransferOutDetailPostViewModel)linePage.BindingContext;
            // Flag is the line view model's readiness check used throughout these tests; 0 is
            // awaited before choosing a product.
            AppSession.RunUntil(() => line.Flag == 0);
            AppSession.Choose(linePage, "Phone");
            // The product chosen on the line carries its sale tax, GST, as saved through the
            // product form.
            Assert.Equal(("Phone", "GST"), (line.SelectedProduct.Name, line.SelectedProduct.SaleTaxes.Single().Tax.Name));
            AppSession.Type(linePage, "Quantity", 1);
            AppSession.Press(linePage, "Add/Scan Serial");
            var serialPage = AppSession.WaitFor<LorroTix.Views.SerialNumber.SerialNumberFormView>();
            var serials = (SerialNumberViewModel)serialPage.BindingContext;
            // The serial page is ready once its document type reads "transferout", matching the
            // document that opened it.
            AppSession.RunUntil(() => serials.SerialNumber.DocumentType == "transferout");
            AppSession.Type(serialPage, "Serial Number", "EP-1002");
            AppSession.Press(serialPage, "Add");
            AppSession.RunUntil(() => serials.SerialNumber.SerialnumberdetailList.Count == 1);
            // EP-1002, brought in by the approved adjustment, is reported as "Available" in the
            // chosen warehouse.
            Assert.Equal("Available", serials.SerialNumber.SerialnumberdetailList.Single().IsAvailable);
        }

        [Fact]
        public void InventoryAdjustmentWithSerialNumbersIsApproved()
        {
            AppSession.SignIn();
            AppSession.Post("AdjustmentTypes", new { Name = "Opening stock", IsActive = true }, company: true);
            AppSession.Post("products", new { Name = "Phone", Code = "P-1", TrackInventory = true, HasSerialNumber = true, PurchasePrice = 50, Symbol = "pcs" }, company: true);
            AppSession.Post("products", new { Name = "Case", Code = "P-2", TrackInventory = true, PurchasePrice = 10, Symbol = "pcs" }, company: true);
            Inventory.Warehouses("Main store", "Back store");
            var list = (InventoryAdjustmentListViewModel)AppSession.Open<InventoryAdjustmentListView>("Inventory Adjustments").BindingContext;
            AppSession.Menu(AppSession.Shown, "Add");
            var page = AppSession.WaitFor<InventoryAdjustmentPostView>();
            var form = (InventoryAdjustmentPostViewModel)page.BindingContext;
            // The adjustment types load and the document number is assigned asynchronously, so
            // both are awaited before choosing a type.
            AppSession.RunUntil(() => form.AdjustmentTypesList != null && form.InventoryAdjustment.Number != null);
            AppSession.Choose(page, "Opening stock");

            // Lines adds Phone × 2 and Case × 1. On each line Back store is chosen, and only the
            // line whose product has serials gets SN-001 and SN-002.
            Inventory.Lines(page, line => ((InventoryAdjustmentDetailPostViewModel)line.BindingContext).WarehouseList != null, line =>
            {
                AppSession.Choose(line, "Back store");
                if (((InventoryAdjustmentDetailPostViewModel)line.BindingContext).HasSerial)
                {
                    Inventory.Serials(line, "inventoryadjustment", "SN-001", "SN-002");
                    // After the serial page closes, this waits until the line page is shown again
                    // and its serial button shows the colour the test expects once serials are
                    // entered.
                    AppSession.RunUntil(() => AppSession.Shown == line && ((InventoryAdjustmentDetailPostViewModel)line.BindingContext).SerialNumberButtonColor == "#2abf95");
                }
            }, ("Phone", 2), ("Case", 1));
            // Index 1 is the Case line, added second, so only Phone remains.
            AppSession.RemoveLine(page, form.InventoryAdjustment.InventoryAdjustmentDetails, 1);
            // NetAmount is 2 × the posted purchase price of 50 = 100, and the two serials are
            // stored joined by '|'.
            Assert.Equal(("SN-001|SN-002", "Back store", 100m), (form.InventoryAdjustment.InventoryAdjustmentDetails.Single().SerialNumber, form.InventoryAdjustment.InventoryAdjustmentDetails.Single().Warehouse.Name, form.InventoryAdjustment.NetAmount));
            AppSession.Menu(page, "Save And Approve");
            list = (InventoryAdjustmentListViewModel)AppSession.WaitFor<InventoryAdjustmentListView>().BindingContext;
            AppSession.RunUntil(() => list.InventoryAdjustment.Any(a => a.Status == LorroTix.Enumerations.InventoryAdjustmentStatus.Approved && a.NetAmount == 100m));
        }

        [Fact]
        public void InventoryAdjustmentSavedWithSaveAndNewStartsWithNoAdjustmentType()
        {
            AppSession.SignIn();
            // The type's server Id is kept to prove that choosing it again on the new form sets
            // that same Id.
            var opening = (int)AppSession.Post("AdjustmentTypes", new { Name = "Opening stock", IsActive = true }, company: true)["Id"];
            AppSession.Post("products", new { Name = "Case", Code = "P-2", TrackInventory = true, PurchasePrice = 10, Symbol = "pcs" }, company: true);
            Inventory.Warehouses("Main store");
            var list = (InventoryAdjustmentListViewModel)AppSession.Open<InventoryAdjustmentListView>("Inventory Adjustments").BindingContext;
            AppSession.Menu(AppSession.Shown, "Add");
            var page = AppSession.WaitFor<InventoryAdjustmentPostView>();
            var form = (InventoryAdjustmentPostViewModel)page.BindingContext;
            AppSession.RunUntil(() => form.AdjustmentTypesList != null && form.InventoryAdjustment.Number != null);
            AppSession.Choose(page, "Opening stock");
            Inventory.Lines(page, line => ((InventoryAdjustmentDetailPostViewModel)line.BindingContext).WarehouseList != null, line => AppSession.Choose(line, "Main store"), ("Case", 1));
            AppSession.Menu(page, "Save And New");
            // Save And New leaves the same form open with a fresh adjustment, so Id 0 and no
            // details mark the reset, while the list gains the saved one.
            AppSession.RunUntil(() => list.InventoryAdjustment.Count == 1 && form.InventoryAdjustment.Id == 0 && !form.InventoryAdjustment.InventoryAdjustmentDetails.Any());
            // The new adjustment starts with its Adjustment Type box empty, and the type chosen again is its own.
            var box = page.Descendants().OfType<Syncfusion.SfAutoComplete.XForms.SfAutoComplete>().Single(b => b.Watermark == "Adjustment Type");
            Assert.Null(box.SelectedItem);
            AppSession.Choose(page, "Opening stock");
            Assert.Equal(opening, form.InventoryAdjustment.AdjustmentTypeId);
        }

        [Fact]
        public void InventoryAdjustmentLineDropsTheBatchOfAProductItNoLongerHolds()
        {
            AppSession.SignIn();
            // Ink gets batch B-1 posted for it. Case, posted next, gets no batch.
            var ink = (int)AppSession.Post("products", new { Name = "Ink", Code = "P-1", TrackInventory = true, HasBatch = true, PurchasePrice = 30, Symbol = "pcs" }, company: true)["Id"];
            AppSession.Post("batches", new { ProductId = ink, BatchDisplayName = "B-1", ExpiryDate = DateTime.Today.AddDays(10) });
            AppSession.Post("products", new { Name = "Case", Code = "P-2", TrackInventory = true, PurchasePrice = 10, Symbol = "pcs" }, company: true);
            Inventory.Warehouses("Main store");
            AppSession.Open<InventoryAdjustmentListView>("Inventory Adjustments");
            AppSession.Menu(AppSession.Shown, "Add");
            var page = AppSession.WaitFor<InventoryAdjustmentPostView>();
            var form = (InventoryAdjustmentPostViewModel)page.BindingContext;
            // Ink takes its batch B-1; Case, chosen in its place, has no batches, so the line keeps none.
            Inventory.Lines(page, line => ((InventoryAdjustmentDetailPostViewModel)line.BindingContext).WarehouseList != null, line =>
            {
                // The test waits until the line has taken Ink's batch, then chooses Case on the
                // same line before it is saved.
                AppSession.RunUntil(() => ((InventoryAdjustmentDetailPostViewModel)line.BindingContext).SelectedBatch != null);
                AppSession.Choose(line, "Case");
            }, ("Ink", 1));
            // Switching to a product without batches must clear BatchId, not keep B-1's.
            Assert.Equal(("Case", (int?)null), (form.InventoryAdjustment.InventoryAdjustmentDetails.Single().Product.Name, form.InventoryAdjustment.InventoryAdjustmentDetails.Single().BatchId));
        }

        [Fact]
        public void InventoryAdjustmentShortOfStockIsRevisedAfterTheUserAllowsIt()
        {
            AppSession.SignIn();
            AppSession.Post("AdjustmentTypes", new { Name = "Opening stock", IsActive = true }, company: true);
            AppSession.Post("products", new { Name = "Bolt", Code = "P-1", TrackInventory = true, PurchasePrice = 10, Symbol = "pcs" }, company: true);
            Inventory.Warehouses("Main store");
            var list = (InventoryAdjustmentListViewModel)AppSession.Open<InventoryAdjustmentListView>("Inventory Adjustments").BindingContext;
            AppSession.Menu(AppSession.Shown, "Add");
            var page = AppSession.WaitFor<InventoryAdjustmentPostView>();
            var form = (InventoryAdjustmentPostViewModel)page.BindingContext;
            AppSession.RunUntil(() => form.AdjustmentTypesList != null && form.InventoryAdjustment.Number != null);
            AppSession.Choose(page, "Opening stock");
            // Two Bolts come into Main store, which is the only stock that exists for the later
            // revision.
            Inventory.Lines(page, line => ((InventoryAdjustmentDetailPostViewModel)line.BindingContext).WarehouseList != null, line => AppSession.Choose(line, "Main store"), ("Bolt", 2));
            AppSession.Menu(page, "Save And Approve");
            list = (InventoryAdjustmentListViewModel)AppSession.WaitFor<InventoryAdjustmentListView>().BindingContext;
            AppSession.RunUntil(() => list.InventoryAdjustment.Any(a => a.Status == LorroTix.Enumerations.InventoryAdjustmentStatus.Approved));

            // Opened again, unlocked with Revise and changed to take 5 Bolt out, with none in hand but
            // what it brought in: refused for stock, and once the user allows it, the adjustment is
            // revised (the list is told so), not updated and approved anew.
            var revised = new System.Collections.Generic.List<LorroTix.Models.InventoryAdjustment>();
            // The revised list itself is the subscriber, and each "ReviseInventoryAdjustment"
            // message sent by the form is collected into it.
            MessagingCenter.Subscribe<InventoryAdjustmentPostViewModel, LorroTix.Models.InventoryAdjustment>(revised, "ReviseInventoryAdjustment", (sender, a) => revised.Add(a));
            AppSession.TapRow(list.InventoryAdjustment.Single());
            page = AppSession.WaitFor<InventoryAdjustmentPostView>();
            form = (InventoryAdjustmentPostViewModel)page.BindingContext;
            AppSession.RunUntil(() => form.InventoryAdjustment?.Id > 0 && page.ToolbarItems.Any(t => t.Text == "Revise"));
            // The first Revise item is kept so the next wait can tell it apart from the Revise
            // item that replaces it.
            var unlock = page.ToolbarItems.Single(t => t.Text == "Revise");
            AppSession.Menu(page, "Revise");
            // Pressing Revise unlocks the form, and the toolbar then carries a different Revise
            // item that saves the revision.
            AppSession.RunUntil(() => page.ToolbarItems.Any(t => t.Text == "Revise" && t != unlock) && !page.ToolbarItems.Contains(unlock));
            // Requantify first checks that an emptied quantity is refused, then enters −5. IsEdit
            // marks the line page as ready.
            Inventory.Requantify(page, form.InventoryAdjustment.InventoryAdjustmentDetails.Single(), -5, line => ((InventoryAdjustmentDetailPostViewModel)line.BindingContext).IsEdit);
            AppSession.Menu(page, "Revise");
            var popup = page.Descendants().OfType<Syncfusion.XForms.PopupLayout.SfPopupLayout>().Single();
            AppSession.RunUntil(() => popup.IsOpen);
            // Accepting the popup allows the shortfall, after which the form returns to the list.
            popup.PopupView.Accept();
            list = (InventoryAdjustmentListViewModel)AppSession.WaitFor<InventoryAdjustmentListView>().BindingContext;
            // Exactly one revise message is expected, carrying the line's new quantity of −5.
            Assert.Equal(-5m, Assert.Single(revised).InventoryAdjustmentDetails.Single().Quantity);
            // The status stays Approved after a revision, rather than passing back through Draft.
            AppSession.RunUntil(() => list.InventoryAdjustment.Single().Status == LorroTix.Enumerations.InventoryAdjustmentStatus.Approved);
        }

        [Fact]
        public void TransferOutShortOfStockIsApprovedAfterTheUserAllowsIt()
        {
            AppSession.SignIn();
            AppSession.Post("products", new { Name = "Chair", Code = "P-1", TrackInventory = true, IsForSale = true, IsActive = true, SalePrice = 80, Symbol = "pcs" }, company: true);
            AppSession.Post("products", new { Name = "Table", Code = "P-2", TrackInventory = true, IsForSale = true, IsActive = true, SalePrice = 200, Symbol = "pcs" }, company: true);
            AppSession.Sync();
            Inventory.Warehouses("Main store", "Back store");
            var list = (TransferOutListViewModel)AppSession.Open<LorroTix.Views.TransferOut.TransferOutListView>("Transfer Out").BindingContext;
            AppSession.Menu(AppSession.Shown, "Add");
            var page = AppSession.WaitFor<LorroTix.Views.TransferOut.TransferOutPostView>();
            var form = (TransferOutPostViewModel)page.BindingContext;
            // The warehouse and series lists load asynchronously, so all three must be present
            // before choosing.
            AppSession.RunUntil(() => form.FromWarehouseList != null && form.ToWarehouseList != null && form.SeriesList != null);
            AppSession.Choose(page, "Main store");
            // The To Warehouse field is located by its hint and the choice is scoped to it. "Main
            // store" above was chosen on the whole page.
            AppSession.Choose(page.Descendants().OfType<Syncfusion.XForms.TextInputLayout.SfTextInputLayout>().Single(l => l.Hint == "To Warehouse"), "Back store");
            // Chair × 3 and Table × 1 are added with no further steps per line. Flag == 0 marks
            // each line page as ready.
            Inventory.Lines(page, line => ((TransferOutDetailPostViewModel)line.BindingContext).Flag == 0, line => { }, ("Chair", 3), ("Table", 1));
            // Index 1 is Table, leaving only Chair.
            AppSession.RemoveLine(page, form.TransferOut.TransferOutDetails, 1);
            Assert.Equal("Chair", form.TransferOut.TransferOutDetails.Single().Product.Name);
            // The quantity stays 3. The call here exercises the "Quantity is required." check on
            // an existing line.
            Inventory.Requantify(page, form.TransferOut.TransferOutDetails.Single(), 3);

            AppSession.Menu(page, "Save And Approve");
            var popup = page.Descendants().OfType<Syncfusion.XForms.PopupLayout.SfPopupLayout>().Single();
            AppSession.RunUntil(() => popup.IsOpen);
            // While the stock popup is open the transfer is still Draft, so nothing has been
            // approved before the user answers.
            Assert.Equal(LorroTix.Enumerations.TransferOutStatus.Draft, form.TransferOut.Status);
            popup.PopupView.Accept();
            list = (TransferOutListViewModel)AppSession.WaitFor<LorroTix.Views.TransferOut.TransferOutListView>().BindingContext;
            AppSession.RunUntil(() => list.TransferOut.Any(t => t.Status == LorroTix.Enumerations.TransferOutStatus.Approved));

            // Opened again, unlocked with Revise, raised to 4 and revised: still short, and once the
            // user allows it, the transfer is revised (the list is told so), not approved anew.
            var revised = new System.Collections.Generic.List<LorroTix.Models.TransferOut>();
            // Each "ReviseTransferOut" message is collected so the revised quantity can be checked
            // below.
            MessagingCenter.Subscribe<TransferOutPostViewModel, LorroTix.Models.TransferOut>(revised, "ReviseTransferOut", (sender, t) => revised.Add(t));
            AppSession.TapRow(list.TransferOut.Single());
            page = AppSession.WaitFor<LorroTix.Views.TransferOut.TransferOutPostView>();
            form = (TransferOutPostViewModel)page.BindingContext;
            AppSession.RunUntil(() => form.TransferOut?.Id > 0 && page.ToolbarItems.Any(t => t.Text == "Revise"));
            var unlock = page.ToolbarItems.Single(t => t.Text == "Revise");
            AppSession.Menu(page, "Revise");
            AppSession.RunUntil(() => page.ToolbarItems.Any(t => t.Text == "Revise" && t != unlock) && !page.ToolbarItems.Contains(unlock));
            // Raising the quantity from 3 to 4 keeps the transfer short of stock, so the popup
            // appears again.
            Inventory.Requantify(page, form.TransferOut.TransferOutDetails.Single(), 4);
            AppSession.Menu(page, "Revise");
            popup = page.Descendants().OfType<Syncfusion.XForms.PopupLayout.SfPopupLayout>().Single();
            AppSession.RunUntil(() => popup.IsOpen);
            popup.PopupView.Accept();
            list = (TransferOutListViewModel)AppSession.WaitFor<LorroTix.Views.TransferOut.TransferOutListView>().BindingContext;
            // Exactly one message is expected, carrying the quantity of 4.
            Assert.Equal(4m, Assert.Single(revised).TransferOutDetails.Single().Quantity);
            AppSession.RunUntil(() => list.TransferOut.Single().Status == LorroTix.Enumerations.TransferOutStatus.Approved);
        }

        [Fact]
        public void TransferOutDeletedOnTheWebStillOpensFromTheList()
        {
            AppSession.SignIn();
            var chair = AppSession.Post("products", new { Name = "Chair", Code = "P-1", TrackInventory = true, SalePrice = 80, Symbol = "pcs" }, company: true);
            var warehouses = Inventory.Warehouses("Main store", "Back store").Warehouses;
            var sent = AppSession.Post("TransferOuts", new
            {
                Date = DateTime.Today,
                FromId = warehouses.Single(w => w.Name == "Main store").Id,
                ToId = warehouses.Single(w => w.Name == "Back store").Id,
                TransferOutDetails = new[] { new { ProductId = (int)chair["Id"], Product = chair, Quantity = 3, SalePrice = 80, NetAmount = 240 } }
            });
            var list = (TransferOutListViewModel)AppSession.Open<LorroTix.Views.TransferOut.TransferOutListView>("Transfer Out").BindingContext;
            // The list must hold the transfer before it is deleted on the server.
            AppSession.RunUntil(() => list.TransferOut.Count == 1);
            // Deleted on the web after the list loaded, it opens as the list shows it.
            AppSession.Send(System.Net.Http.HttpMethod.Delete, "TransferOuts/" + sent["Id"]);
            AppSession.TapRow(list.TransferOut.Single());
            var form = (TransferOutPostViewModel)AppSession.WaitFor<LorroTix.Views.TransferOut.TransferOutPostView>().BindingContext;
            // The To Warehouse is filled once the form has loaded the transfer tapped from the
            // list.
            AppSession.RunUntil(() => form.SelectedToWarehouse?.Name == "Back store");
            // The line shows Chair with its quantity of 3 in pcs.
            Books.Shows(form.TransferOut.TransferOutDetails.Single(), "Chair", "Qty: 3 pcs");
        }

        [Fact]
        public void TransferOutOpensFromTheListWhenTheServerIsOutOfReach()
        {
            AppSession.SignIn();
            var chair = AppSession.Post("products", new { Name = "Chair", Code = "P-1", TrackInventory = true, SalePrice = 80, Symbol = "pcs" }, company: true);
            var warehouses = Inventory.Warehouses("Main store", "Back store").Warehouses;
            AppSession.Post("TransferOuts", new
            {
                Date = DateTime.Today,
                FromId = warehouses.Single(w => w.Name == "Main store").Id,
                ToId = warehouses.Single(w => w.Name == "Back store").Id,
                TransferOutDetails = new[] { new { ProductId = (int)chair["Id"], Product = chair, Quantity = 3, SalePrice = 80, NetAmount = 240 } }
            });
            var list = (TransferOutListViewModel)AppSession.Open<LorroTix.Views.TransferOut.TransferOutListView>("Transfer Out").BindingContext;
            AppSession.RunUntil(() => list.TransferOut.Count == 1);
            // The connection drops after the list loaded: no warehouse list comes back, and the
            // transfer still opens as the list shows it, from the warehouses stored on the phone.
            AppSession.PointServerAt();
            AppSession.TapRow(list.TransferOut.Single());
            var form = (TransferOutPostViewModel)AppSession.WaitFor<LorroTix.Views.TransferOut.TransferOutPostView>().BindingContext;
            // Edit mode and the line's MyQuantity signal that the form has finished loading from
            // what the phone holds.
            AppSession.RunUntil(() => form.PageTitle == "Edit Transfer Out" && form.TransferOut.TransferOutDetails?.SingleOrDefault()?.MyQuantity != null);
            // The from warehouse is found by name among the warehouses stored on the phone.
            Assert.Equal("Main store", form.SelectedFromWarehouse?.Name);
            Books.Shows(form.TransferOut.TransferOutDetails.Single(), "Chair", "Qty: 3 pcs");
        }

        [Fact]
        public void TransferInOpensFromTheListWhenTheServerIsOutOfReach()
        {
            AppSession.SignIn();
            var chair = AppSession.Post("products", new { Name = "Chair", Code = "P-1", TrackInventory = true, SalePrice = 80, Symbol = "pcs" }, company: true);
            var warehouses = Inventory.Warehouses("Main store", "Back store").Warehouses;
            AppSession.Post("TransferIns", new
            {
                Date = DateTime.Today,
                FromId = warehouses.Single(w => w.Name == "Main store").Id,
                ToId = warehouses.Single(w => w.Name == "Back store").Id,
                TransferInDetails = new[] { new { ProductId = (int)chair["Id"], Product = chair, Quantity = 2, SalePrice = 80, NetAmount = 160 } }
            });
            var list = (TransferInListViewModel)AppSession.Open<LorroTix.Views.TransferIn.TransferInListView>("Transfer In").BindingContext;
            AppSession.RunUntil(() => list.TransferIn.Count == 1);
            // The connection drops after the list loaded: no list of the company's warehouses comes
            // back, and the transfer still opens as the list shows it, to the warehouse stored on the phone.
            AppSession.PointServerAt();
            AppSession.TapRow(list.TransferIn.Single());
            var form = (TransferInFormViewModel)AppSession.WaitFor<LorroTix.Views.TransferIn.TransferInFormView>().BindingContext;
            // The same readiness check as for Transfer Out, applied here to the Transfer In form.
            AppSession.RunUntil(() => form.PageTitle == "Edit Transfer In" && form.TransferIn.TransferInDetails?.SingleOrDefault()?.MyQuantity != null);
            Assert.Equal("Back store", form.SelectedToWarehouse?.Name);
            // Transfer In lines show the quantity as "2 pcs", without the "Qty:" prefix that
            // Transfer Out lines use.
            Books.Shows(form.TransferIn.TransferInDetails.Single(), "Chair", "2 pcs");
        }

        [Fact]
        public void TransferInReceivesAnApprovedTransferOut()
        {
            AppSession.SignIn();
            var chair = AppSession.Post("products", new { Name = "Chair", Code = "P-1", TrackInventory = true, IsForSale = true, SalePrice = 80, Symbol = "pcs" }, company: true);
            var table = AppSession.Post("products", new { Name = "Table", Code = "P-2", TrackInventory = true, IsForSale = true, SalePrice = 200, Symbol = "pcs" }, company: true);
            var warehouses = Inventory.Warehouses("Main store", "Back store").Warehouses;
            // The allowOutOfStock query lets the transfer out be approved with no stock in Main
            // store. Its Number is used below to pick it.
            var transferOut = AppSession.Post("TransferOuts/SaveAndApprove?allowOutOfStock=true", new
            {
                Date = DateTime.Today,
                FromId = warehouses.Single(w => w.Name == "Main store").Id,
                ToId = warehouses.Single(w => w.Name == "Back store").Id,
                TransferOutDetails = new[]
                {
                    new { ProductId = (int)chair["Id"], Product = chair, Quantity = 3, SalePrice = 80, NetAmount = 240 },
                    new { ProductId = (int)table["Id"], Product = table, Quantity = 1, SalePrice = 200, NetAmount = 200 }
                }
            });

            var list = (TransferInListViewModel)AppSession.Open<LorroTix.Views.TransferIn.TransferInListView>("Transfer In").BindingContext;
            AppSession.Menu(AppSession.Shown, "Add");
            var page = AppSession.WaitFor<LorroTix.Views.TransferIn.TransferInFormView>();
            var form = (TransferInFormViewModel)page.BindingContext;
            AppSession.RunUntil(() => form.FromWarehouseList != null && form.ToWarehouseList != null && form.SeriesList != null);
            AppSession.Choose(page, "Main store");
            AppSession.Choose(page.Descendants().OfType<Syncfusion.XForms.TextInputLayout.SfTextInputLayout>().Single(l => l.Hint == "To Warehouse"), "Back store");
            // Choosing the approved transfer out by its server Number fills the transfer in with
            // one line per line sent.
            AppSession.Choose(page, (string)transferOut["Number"]);
            AppSession.RunUntil(() => form.TransferIn.TransferInDetails.Count == 2);
            AppSession.RemoveLine(page, form.TransferIn.TransferInDetails, 1);
            // Each line starts at the quantity sent, here 3 Chairs.
            Assert.Equal(("Chair", 3m), (form.TransferIn.TransferInDetails.Single().Product.Name, form.TransferIn.TransferInDetails.Single().Quantity));
            // Two of the three chairs come in.
            Inventory.Requantify(page, form.TransferIn.TransferInDetails.Single(), 2);
            // Box finds an input by its layout hint. Like Taxes, it reads the variable page when
            // called, so it follows each reassignment.
            InputView Box(string hint) => (InputView)page.Descendants().OfType<Syncfusion.XForms.TextInputLayout.SfTextInputLayout>().Single(l => l.Hint == hint).InputView;
            AppSession.Type(page, "Reference", "TR-9");
            Box("Comments").Text = "Second floor";

            // Saved, opened again: the line keeps the 2 saved, then it is approved from there.
            AppSession.Menu(page, "Save And Close");
            list = (TransferInListViewModel)AppSession.WaitFor<LorroTix.Views.TransferIn.TransferInListView>().BindingContext;
            AppSession.RunUntil(() => list.TransferIn.Count == 1);
            AppSession.TapRow(list.TransferIn.Single());
            page = AppSession.WaitFor<LorroTix.Views.TransferIn.TransferInFormView>();
            form = (TransferInFormViewModel)page.BindingContext;
            // Id > 0 and not busy mean the saved transfer has loaded again into the form.
            AppSession.RunUntil(() => form.TransferIn?.Id > 0 && !form.IsBusy);
            Books.Shows(form.TransferIn.TransferInDetails.Single(), "Chair", "2 pcs");
            AppSession.Menu(page, "Save And Approve");
            list = (TransferInListViewModel)AppSession.WaitFor<LorroTix.Views.TransferIn.TransferInListView>().BindingContext;
            AppSession.RunUntil(() => list.TransferIn.Any(t => t.Status == LorroTix.Enumerations.TransferInStatus.Approved));

            // Its PDF, from its own page, is saved through the phone.
            AppSession.TapRow(list.TransferIn.Single());
            page = AppSession.WaitFor<LorroTix.Views.TransferIn.TransferInFormView>();
            form = (TransferInFormViewModel)page.BindingContext;
            AppSession.RunUntil(() => form.TransferIn?.Id > 0 && !form.IsBusy);
            // The reference and comments typed are the transfer's, shown again, and the line its 2 chairs.
            Assert.Equal(("TR-9", "Second floor"), (Box("Reference").Text, Box("Comments").Text));
            Books.Shows(form.TransferIn.TransferInDetails.Single(), "Chair", "2 pcs");
            // The file name is expected to combine the document number with both warehouse names.
            var pdf = Sales.SavedPdf(page, "TransferIns-" + form.TransferIn.Number + "-Main store-Back store.pdf");
            Assert.Contains("From: Main store", pdf);
            Assert.Contains("To: Back store", pdf);

            // A second transfer in of it shows, line by line, what was already received of what was sent.
            AppSession.Open<LorroTix.Views.TransferIn.TransferInListView>("Transfer In");
            AppSession.Menu(AppSession.Shown, "Add");
            page = AppSession.WaitFor<LorroTix.Views.TransferIn.TransferInFormView>();
            form = (TransferInFormViewModel)page.BindingContext;
            AppSession.RunUntil(() => form.FromWarehouseList != null && form.ToWarehouseList != null && form.SeriesList != null);
            AppSession.Choose(page, "Main store");
            AppSession.Choose(page.Descendants().OfType<Syncfusion.XForms.TextInputLayout.SfTextInputLayout>().Single(l => l.Hint == "To Warehouse"), "Back store");
            AppSession.Choose(page, (string)transferOut["Number"]);
            // The second transfer in is filled from the same transfer out, again one line per line
            // sent.
            AppSession.RunUntil(() => form.TransferIn.TransferInDetails.Count == 2);
            // Chair was sent 3 and received 2 earlier. Table was sent 1 and none of it received.
            Books.Shows(form.TransferIn.TransferInDetails[0], "Chair", "Out Quantity", "3.00", "Already Received", "2.00");
            Books.Shows(form.TransferIn.TransferInDetails[1], "Table", "1.00", "0.00");
            // Its lines start at what was sent: the server refuses the chairs beyond the one left, and the page says so.
            var said = AppSession.Dialogs.Messages.Count;
            AppSession.Menu(page, "Save And Approve");
            // Worked example: 3 sent − 2 received = 1 left, so the line's starting 3 is refused
            // with the transfer out's number in the text.
            AppSession.WaitForToast(said, "Chair quantity 3 is more than the 1 left to receive of transfer out " + transferOut["Number"]);
            // With Chair at 1 and Table at its starting 1, the second approval brings both totals
            // up to what was sent: 3 and 1.
            Inventory.Requantify(page, form.TransferIn.TransferInDetails[0], 1);
            AppSession.Menu(page, "Save And Approve");
            list = (TransferInListViewModel)AppSession.WaitFor<LorroTix.Views.TransferIn.TransferInListView>().BindingContext;
            // Two approved transfers in now exist, the first and this one.
            AppSession.RunUntil(() => list.TransferIn.Count(t => t.Status == LorroTix.Enumerations.TransferInStatus.Approved) == 2);

            // Received in full, it is no longer offered to a new transfer in.
            AppSession.Menu(AppSession.Shown, "Add");
            page = AppSession.WaitFor<LorroTix.Views.TransferIn.TransferInFormView>();
            AppSession.Choose(page, "Main store");
            // The transfer out picker is the combo box that displays Number. Its data arrives only
            // after the from warehouse is chosen.
            var picker = page.Descendants().OfType<Syncfusion.XForms.ComboBox.SfComboBox>().Single(b => b.DisplayMemberPath == "Number");
            AppSession.RunUntil(() => picker.DataSource != null);
            // Fully received, the transfer out's Number no longer appears among the picker's
            // labels.
            Assert.DoesNotContain(picker.Descendants().OfType<Label>(), l => l.Text == (string)transferOut["Number"]);
        }

        [Fact]
        public void BrandsPageOpensTheWebApp()
        {
            AppSession.SignIn();
            var page = AppSession.Open<BrandsListView>("Brands");
            // The page's single tappable span in a formatted label is the link under test. Single
            // fails if there is none or more than one.
            var link = page.Descendants().OfType<Label>().SelectMany(l => l.FormattedText?.Spans ?? Enumerable.Empty<Span>())
                .SelectMany(s => s.GestureRecognizers).OfType<TapGestureRecognizer>().Single();
            var output = new StringWriter();
            var console = Console.Out;
            // Console output is redirected to the writer so the open request the tap produces can
            // be read.
            Console.SetOut(output);
            try
            {
                AppSession.Tap(link.Command, link.CommandParameter);
                AppSession.RunUntil(() => output.ToString().Contains("open https://app.ledgerapp.example"));
            }
            finally
            {
                // Restoring the original writer in finally keeps the redirect from outliving the
                // test even when the wait fails.
                Console.SetOut(console);
            }
        }

        [Fact]
        public void WarehouseIsAddedMarkedDefaultAndDeleted()
        {
            AppSession.SignIn();
            var list = Inventory.Warehouses("Main store", "Back store");

            AppSession.TapRow(list.Warehouses.Single(w => w.Name == "Back store"));
            var page = AppSession.WaitFor<WarehouseFormView>();
            var form = (WarehouseFormViewModel)page.BindingContext;
            // ShowEntry is awaited along with the loaded name, because the form shows it for a
            // warehouse that is not yet the default.
            AppSession.RunUntil(() => form.Warehouse?.Name == "Back store" && form.ShowEntry);
            AppSession.Press(page, "Mark As Default");
            AppSession.RunUntil(() => AppSession.Dialogs.Messages.Contains("Toast: Marked as 'Default' successfully."));
            list = (WarehouseListViewModel)AppSession.Open<WarehouseListView>("Warehouses").BindingContext;
            AppSession.RunUntil(() => list.Warehouses.Count == 2);
            AppSession.TapRow(list.Warehouses.Single(w => w.Name == "Back store"));
            form = (WarehouseFormViewModel)AppSession.WaitFor<WarehouseFormView>().BindingContext;
            AppSession.RunUntil(() => form.Warehouse?.Name == "Back store");
            // Reopened, Back store reads as the default, and the form no longer shows ShowEntry
            // for it.
            Assert.True(form.Warehouse.IsDefault);
            Assert.False(form.ShowEntry);

            list = (WarehouseListViewModel)AppSession.Open<WarehouseListView>("Warehouses").BindingContext;
            AppSession.RunUntil(() => list.Warehouses.Count == 2);
            // Main store is removed by its current index, since the test does not rely on the
            // list's order.
            AppSession.RemoveLine(AppSession.Shown, list.Warehouses, list.Warehouses.IndexOf(list.Warehouses.Single(w => w.Name == "Main store")));
            AppSession.RunUntil(() => list.Warehouses.Select(w => w.Name).SequenceEqual(new[] { "Back store" }));
        }

        [Fact]
        public void AdjustmentTypesAreListedSearchedAndDeleted()
        {
            AppSession.SignIn();
            AppSession.Post("AdjustmentTypes", new { Name = "Damaged", IsActive = true }, company: true);
            AppSession.Post("AdjustmentTypes", new { Name = "Found in count", IsActive = true }, company: true);
            var list = (AdjustmentTypesListViewModel)AppSession.Open<AdjustmentTypesListView>("Adjustment Types").BindingContext;
            AppSession.RunUntil(() => list.AdjustmentTypes.Count == 2);

            var search = AppSession.Shown.Descendants().OfType<SearchBar>().Single();
            search.Text = "Damage";
            // The text "Damage" matches only "Damaged", so one row remains, and that is the row
            // removed at index 0.
            AppSession.RunUntil(() => list.AdjustmentTypes.Count == 1);
            AppSession.RemoveLine(AppSession.Shown, list.AdjustmentTypes, 0);
            search.Text = string.Empty;
            // Clearing the search lists every type again, and only the one not deleted remains.
            AppSession.RunUntil(() => list.AdjustmentTypes.Select(t => t.Name).SequenceEqual(new[] { "Found in count" }));

            // Add on this list leads to AccessMessageView rather than a form.
            AppSession.Menu(AppSession.Shown, "Add");
            AppSession.WaitFor<AccessMessageView>();
        }

        [Fact]
        public void StockMovementsAreListedAndDeleted()
        {
            AppSession.SignIn();
            // A single movement is posted, so the list shows one row once loaded.
            AppSession.Post("stocksMovement", new { Date = DateTime.Today, Description = "Shelf move" });
            var list = (StockMovementListViewModel)AppSession.Open<StockMovementListView>("Stock Movements").BindingContext;
            AppSession.RunUntil(() => list.StockMovements.Count == 1);

            AppSession.RemoveLine(AppSession.Shown, list.StockMovements, 0);
        }
    }

    /// <summary>Shared steps of the inventory jobs.</summary>
    static class Inventory
    {
        /// <summary>Enters these serials on the serial page the line page's button opens, and saves them to the line.</summary>
        public static void Serials(Page line, string documentType, params string[] serials)
        {
            AppSession.Press(line, "Add/Scan Serial");
            var page = AppSession.WaitFor<LorroTix.Views.SerialNumber.SerialNumberFormView>();
            var form = (SerialNumberViewModel)page.BindingContext;
            // The serial page is ready once its document type matches the kind of document the
            // line belongs to.
            AppSession.RunUntil(() => form.SerialNumber.DocumentType == documentType);
            foreach (var serial in serials)
            {
                AppSession.Type(page, "Serial Number", serial);
                AppSession.Press(page, "Add");
                // Each serial must appear in the detail list before the next is typed, so entries
                // are not lost while the page updates.
                AppSession.RunUntil(() => form.SerialNumber.SerialnumberdetailList.Any(d => d.SerialNumber == serial));
            }
            // The menu text here is "Save and Close", with a lower-case "and" unlike the document
            // pages' menus.
            AppSession.Menu(page, "Save and Close");
        }

        /// <summary>
        /// Presses the document page's "Add Product Detail" for each line; on the line page, once ready holds,
        /// picks the product, types the quantity, takes the further steps and taps Save, back to the page.
        /// </summary>
        public static void Lines(Page page, Func<Page, bool> ready, Action<Page> steps, params (string Product, decimal Quantity)[] lines)
        {
            foreach (var (product, quantity) in lines)
            {
                AppSession.Press(page, "Add Product Detail");
                // The Shown != page check comes first, so ready is never called on the document
                // page itself, whose BindingContext the callers' casts would not accept.
                AppSession.RunUntil(() => AppSession.Shown != page && ready(AppSession.Shown));
                // The line page is captured once, so the later steps and Save act on that page
                // even after navigation moves on.
                var line = AppSession.Shown;
                AppSession.Choose(line, product);
                AppSession.Type(line, "Quantity", quantity);
                steps(line);
                AppSession.Menu(line, "Save");
                // Each line must return to the document page before the next "Add Product Detail"
                // is pressed.
                AppSession.RunUntil(() => AppSession.Shown == page);
            }
        }

        /// <summary>
        /// Taps the document page's line row; on the line page, once ready holds (if given), an emptied
        /// quantity is refused on Save with "Quantity is required.", then this quantity is typed and saved,
        /// back to the page.
        /// </summary>
        public static void Requantify(Page page, object row, decimal quantity, Func<Page, bool> ready = null)
        {
            AppSession.TapRow(row);
            // When ready is null, any page other than the document page counts as the line page.
            AppSession.RunUntil(() => AppSession.Shown != page && (ready == null || ready(AppSession.Shown)));
            var line = AppSession.Shown;
            // Emptying the quantity and saving must show the required-field error before the real
            // value is entered.
            AppSession.Type(line, "Quantity", "");
            AppSession.Menu(line, "Save");
            AppSession.RunUntil(() => line.Descendants().OfType<Syncfusion.XForms.TextInputLayout.SfTextInputLayout>().Any(l => l.HasError && l.ErrorText == "Quantity is required."));
            AppSession.Type(line, "Quantity", quantity);
            AppSession.Menu(line, "Save");
            // Returning to the document page confirms the line saved with the new quantity.
            AppSession.RunUntil(() => AppSession.Shown == page);
        }

        /// <summary>Adds this category through the form from the category list shown; returns the list.</summary>
        public static ProductCategoryListViewModel AddCategory(string name)
        {
            AppSession.Menu(AppSession.Shown, "Add");
            var page = AppSession.WaitFor<ProductCategoryFormView>();
            // The parent category list loads asynchronously, so the name is typed only once it is
            // present.
            AppSession.RunUntil(() => ((ProductCategoryFormViewModel)page.BindingContext).ParentCategoryList != null);
            AppSession.Type(page, "Product Category Name", name);
            AppSession.Menu(page, "Save");
            var list = (ProductCategoryListViewModel)AppSession.WaitFor<ProductCategoryListView>().BindingContext;
            AppSession.RunUntil(() => list.ProductCategory.Any(c => c.Name == name));
            return list;
        }

        /// <summary>Opens the warehouses and adds these through the form; returns the list.</summary>
        public static WarehouseListViewModel Warehouses(params string[] names)
        {
            // The list from this first opening is returned when names is empty.
            var list = (WarehouseListViewModel)AppSession.Open<WarehouseListView>("Warehouses").BindingContext;
            foreach (var name in names)
            {
                AppSession.Menu(AppSession.Shown, "Add");
                var page = AppSession.WaitFor<WarehouseFormView>();
                // Each form is ready once its country list has loaded.
                AppSession.RunUntil(() => ((WarehouseFormViewModel)page.BindingContext).CountryList != null);
                AppSession.Type(page, "Warehouse Name", name);
                AppSession.Menu(page, "Save");
                // After each save the list is read again from the page shown. The last one read
                // holds every name added and is the one returned.
                list = (WarehouseListViewModel)AppSession.WaitFor<WarehouseListView>().BindingContext;
                AppSession.RunUntil(() => list.Warehouses.Any(w => w.Name == name));
            }
            return list;
        }
    }
}
