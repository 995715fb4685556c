// Stand-in for the business tier's quantity and garbage fields (Welririx.Billing): the fields and
// items a service definition counts, and the quantities an address service and an account service
// hold of them; over the in-memory data.
namespace Welririx.Billing
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using Welririx.Core;
    using Welririx.Core.Business;
    using Welririx.Core.Data;

    /// <summary>The rows of the quantity or garbage fields and items (the kind) an account or an address service holds.</summary>
    internal static class HeldAmounts
    {
        /// <summary>The items of the field the owner holds: each held row with the row of its item.</summary>
        internal static IEnumerable<KeyValuePair<DataRow, DataRow>> ItemsOfField(string p_Kind, string p_Owner, int p_OwnerKey, int p_FieldKey)
        {
            foreach (DataRow l_Item in BillingData.Rows(p_Owner + p_Kind + "Item", p_Owner + "ServiceKey", p_OwnerKey))
            {
                DataRow l_Definition = BillingData.Row(p_Kind + "Item", p_Kind + "ItemKey", BillingData.Int(l_Item, p_Kind + "ItemKey"));
                if (BillingData.Int(l_Definition, p_Kind + "FieldKey") == p_FieldKey) yield return new KeyValuePair<DataRow, DataRow>(l_Item, l_Definition);
            }
        }

        /// <summary>Replaces the owner's (account or address service's) rows of the kind by the fields given, each its key and quantity with its items' keys and quantities.</summary>
        internal static void Save(string p_Kind, string p_Owner, int p_OwnerKey, IEnumerable<(int Key, int Quantity, IEnumerable<(int Key, int Quantity)> Items)> p_Fields)
        {
            foreach (string l_Table in new[] { p_Owner + p_Kind + "Field", p_Owner + p_Kind + "Item" })
            {
                foreach (DataRow l_Row in BillingData.Rows(l_Table, p_Owner + "ServiceKey", p_OwnerKey)) BillingData.Delete(l_Row);
            }
            foreach ((int Key, int Quantity, IEnumerable<(int Key, int Quantity)> Items) l_Field in p_Fields)
            {
                Add(p_Owner, p_Kind + "Field", p_OwnerKey, l_Field.Key, l_Field.Quantity);
                foreach ((int Key, int Quantity) l_Item in l_Field.Items) Add(p_Owner, p_Kind + "Item", p_OwnerKey, l_Item.Key, l_Item.Quantity);
            }
        }

        private static void Add(string p_Owner, string p_Held, int p_OwnerKey, int p_Key, int p_Quantity)
        {
            DataRow l_Row = BillingData.NewRow(p_Owner + p_Held, p_Owner + p_Held + "Key");
            BillingData.Set(l_Row, p_Owner + "ServiceKey", p_OwnerKey);
            BillingData.Set(l_Row, p_Held + "Key", p_Key);
            BillingData.Set(l_Row, "QuantityAtAddress", p_Quantity);
        }
    }

    public interface IQuantityField : IComponent
    {
        int QuantityFieldKey { get; }
        string Title { get; }
        string Description { get; }
    }

    public interface IQuantityItem : IComponent
    {
        int QuantityItemKey { get; }
        string Title { get; }
        string Description { get; }
        int DefaultQuantity { get; }
        int MinumumQuantity { get; }
        int MaximumQuantity { get; }
    }

    public class QuantityField : Component, IQuantityField
    {
        public QuantityField() { Title = Description = ""; }
        public int QuantityFieldKey { get; set; }
        public string Title { get; private set; }
        public string Description { get; private set; }

        internal QuantityField Read(DataRow p_Row)
        {
            QuantityFieldKey = BillingData.Int(p_Row, "QuantityFieldKey");
            Title = BillingData.Str(p_Row, "Title");
            Description = BillingData.Str(p_Row, "Description");
            return this;
        }
    }

    public class QuantityItem : Component, IQuantityItem
    {
        public QuantityItem() { Title = Description = ""; }
        public int QuantityItemKey { get; set; }
        public string Title { get; private set; }
        public string Description { get; private set; }
        public int DefaultQuantity { get; private set; }
        public int MinumumQuantity { get; private set; }
        public int MaximumQuantity { get; private set; }

        internal QuantityItem Read(DataRow p_Row)
        {
            QuantityItemKey = BillingData.Int(p_Row, "QuantityItemKey");
            Title = BillingData.Str(p_Row, "Title");
            Description = BillingData.Str(p_Row, "Description");
            DefaultQuantity = BillingData.Int(p_Row, "DefaultQuantity");
            MinumumQuantity = BillingData.Int(p_Row, "MinimumQuantity");
            MaximumQuantity = BillingData.Int(p_Row, "MaximumQuantity");
            return this;
        }
    }

    public interface IQuantityFieldCollection : IEnumerable
    {
        int ServiceOptions { get; set; }
        int Count { get; }
        Result Load();
    }

    /// <summary>The quantity fields of a service options (its definition's template).</summary>
    public class QuantityFieldCollection : ComponentCollection<IQuantityField>, IQuantityFieldCollection
    {
        public int ServiceOptions { get; set; }

        public Result Load()
        {
            Items.Clear();
            Items.AddRange(BillingData.Rows("QuantityField", "ServiceOptionsKey", ServiceOptions).Select(r => (IQuantityField)new QuantityField().Read(r)));
            return Count == 0 ? Result.NoDataFound : Result.Success;
        }
    }

    public interface IQuantityItemCollection : IEnumerable
    {
        int QuantityField { get; set; }
        Result Load();
    }

    public class QuantityItemCollection : ComponentCollection<IQuantityItem>, IQuantityItemCollection
    {
        public int QuantityField { get; set; }

        public Result Load()
        {
            Items.Clear();
            Items.AddRange(BillingData.Rows("QuantityItem", "QuantityFieldKey", QuantityField).Select(r => (IQuantityItem)new QuantityItem().Read(r)));
            return Count == 0 ? Result.NoDataFound : Result.Success;
        }
    }

    public interface IAccountQuantityItem
    {
        QuantityItem QuantityItem { get; }
        int QuantityAtAddress { get; set; }
    }

    public interface IAddressQuantityItem
    {
        QuantityItem QuantityItem { get; }
        int QuantityAtAddress { get; set; }
    }

    /// <summary>A quantity item held by an account or an address service.</summary>
    public class AccountQuantityItem : Component, IAccountQuantityItem, IAddressQuantityItem
    {
        public AccountQuantityItem() { QuantityItem = new QuantityItem(); }
        public QuantityItem QuantityItem { get; private set; }
        public int QuantityAtAddress { get; set; }
    }

    public interface IAccountQuantityField
    {
        QuantityField QuantityField { get; }
        int QuantityAtAddress { get; set; }
        ComponentCollection<IAccountQuantityItem> AccountQuantityItems { get; }
    }

    public interface IAddressQuantityField
    {
        QuantityField QuantityField { get; }
        int QuantityAtAddress { get; set; }
        ComponentCollection<IAddressQuantityItem> AddressQuantityItems { get; }
    }

    /// <summary>A quantity field held by an account or an address service, with its items.</summary>
    public class AccountQuantityField : Component, IAccountQuantityField, IAddressQuantityField
    {
        public AccountQuantityField()
        {
            QuantityField = new QuantityField();
            AccountQuantityItems = new ComponentCollection<IAccountQuantityItem>();
            AddressQuantityItems = new ComponentCollection<IAddressQuantityItem>();
        }

        public QuantityField QuantityField { get; private set; }
        public int QuantityAtAddress { get; set; }
        public ComponentCollection<IAccountQuantityItem> AccountQuantityItems { get; private set; }
        public ComponentCollection<IAddressQuantityItem> AddressQuantityItems { get; private set; }

        /// <summary>Reads the quantities an owner (account or address service) holds of the field and its items.</summary>
        internal static AccountQuantityField Read(DataRow p_Field, string p_Owner, int p_OwnerKey)
        {
            AccountQuantityField l_Field = new AccountQuantityField { QuantityAtAddress = BillingData.Int(p_Field, "QuantityAtAddress") };
            l_Field.QuantityField.Read(BillingData.Row("QuantityField", "QuantityFieldKey", BillingData.Int(p_Field, "QuantityFieldKey")) ?? p_Field);
            foreach (KeyValuePair<DataRow, DataRow> l_Item in HeldAmounts.ItemsOfField("Quantity", p_Owner, p_OwnerKey, l_Field.QuantityField.QuantityFieldKey))
            {
                AccountQuantityItem l_Held = new AccountQuantityItem { QuantityAtAddress = BillingData.Int(l_Item.Key, "QuantityAtAddress") };
                l_Held.QuantityItem.Read(l_Item.Value);
                l_Field.AccountQuantityItems.Add(l_Held);
                l_Field.AddressQuantityItems.Add(l_Held);
            }
            return l_Field;
        }
    }

    public class AccountQuantityFieldCollection : ComponentCollection<IAccountQuantityField>
    {
        internal void LoadForService(int p_AccountServiceKey)
        {
            Items.Clear();
            Items.AddRange(BillingData.Rows("AccountQuantityField", "AccountServiceKey", p_AccountServiceKey).Select(r => (IAccountQuantityField)AccountQuantityField.Read(r, "Account", p_AccountServiceKey)));
        }

        /// <summary>Writes the quantities of the service: its rows are replaced by the fields and items held.</summary>
        internal void Save(int p_AccountServiceKey)
        {
            HeldAmounts.Save("Quantity", "Account", p_AccountServiceKey, Items.Select(f => (f.QuantityField.QuantityFieldKey, f.QuantityAtAddress,
                f.AccountQuantityItems.Cast<IAccountQuantityItem>().Select(i => (i.QuantityItem.QuantityItemKey, i.QuantityAtAddress)))));
        }
    }

    public class AddressQuantityFieldCollection : ComponentCollection<IAddressQuantityField>
    {
        internal void LoadForAddressService(int p_AddressServiceKey)
        {
            Items.Clear();
            Items.AddRange(BillingData.Rows("AddressQuantityField", "AddressServiceKey", p_AddressServiceKey).Select(r => (IAddressQuantityField)AccountQuantityField.Read(r, "Address", p_AddressServiceKey)));
        }

        /// <summary>Writes the quantities of the address service: its rows are replaced by the fields and items held.</summary>
        internal void Save(int p_AddressServiceKey)
        {
            HeldAmounts.Save("Quantity", "Address", p_AddressServiceKey, Items.Select(f => (f.QuantityField.QuantityFieldKey, f.QuantityAtAddress,
                f.AddressQuantityItems.Cast<IAddressQuantityItem>().Select(i => (i.QuantityItem.QuantityItemKey, i.QuantityAtAddress)))));
        }
    }

    public interface IGarbageField : IComponent
    {
        int GarbageFieldKey { get; }
        string Title { get; }
        string Description { get; }
        string Contents { get; }
    }

    public interface IGarbageItem : IComponent
    {
        int GarbageItemKey { get; }
        double Capacity { get; }
        string CapacityUOM { get; }
        int DefaultQuantity { get; }
        int MinimumQuantity { get; }
        int MaximumQuantity { get; }
    }

    public class GarbageField : Component, IGarbageField
    {
        public GarbageField() { Title = Description = Contents = ""; }
        public int GarbageFieldKey { get; set; }
        public string Title { get; private set; }
        public string Description { get; private set; }
        public string Contents { get; private set; }

        internal GarbageField Read(DataRow p_Row)
        {
            GarbageFieldKey = BillingData.Int(p_Row, "GarbageFieldKey");
            Title = BillingData.Str(p_Row, "Title");
            Description = BillingData.Str(p_Row, "Description");
            Contents = BillingData.Str(p_Row, "Contents");
            return this;
        }
    }

    public class GarbageItem : Component, IGarbageItem
    {
        public GarbageItem() { CapacityUOM = ""; }
        public int GarbageItemKey { get; set; }
        public double Capacity { get; private set; }
        public string CapacityUOM { get; private set; }
        public int DefaultQuantity { get; private set; }
        public int MinimumQuantity { get; private set; }
        public int MaximumQuantity { get; private set; }

        internal GarbageItem Read(DataRow p_Row)
        {
            GarbageItemKey = BillingData.Int(p_Row, "GarbageItemKey");
            Capacity = BillingData.Dbl(p_Row, "Capacity");
            CapacityUOM = BillingData.Str(p_Row, "CapacityUOM");
            DefaultQuantity = BillingData.Int(p_Row, "DefaultQuantity");
            MinimumQuantity = BillingData.Int(p_Row, "MinimumQuantity");
            MaximumQuantity = BillingData.Int(p_Row, "MaximumQuantity");
            return this;
        }
    }

    public interface IGarbageFieldCollection : IEnumerable
    {
        int ServiceOptions { get; set; }
        int Count { get; }
        Result Load();
    }

    public class GarbageFieldCollection : ComponentCollection<IGarbageField>, IGarbageFieldCollection
    {
        public int ServiceOptions { get; set; }

        public Result Load()
        {
            Items.Clear();
            Items.AddRange(BillingData.Rows("GarbageField", "ServiceOptionsKey", ServiceOptions).Select(r => (IGarbageField)new GarbageField().Read(r)));
            return Count == 0 ? Result.NoDataFound : Result.Success;
        }
    }

    public interface IGarbageItemCollection : IEnumerable
    {
        int GarbageField { get; set; }
        Result Load();
    }

    public class GarbageItemCollection : ComponentCollection<IGarbageItem>, IGarbageItemCollection
    {
        public int GarbageField { get; set; }

        public Result Load()
        {
            Items.Clear();
            Items.AddRange(BillingData.Rows("GarbageItem", "GarbageFieldKey", GarbageField).Select(r => (IGarbageItem)new GarbageItem().Read(r)));
            return Count == 0 ? Result.NoDataFound : Result.Success;
        }
    }

    public interface IAccountGarbageItem
    {
        GarbageItem GarbageItem { get; }
        int QuantityAtAddress { get; set; }
    }

    public interface IAddressGarbageItem
    {
        GarbageItem GarbageItem { get; }
        int QuantityAtAddress { get; set; }
    }

    public class AccountGarbageItem : Component, IAccountGarbageItem, IAddressGarbageItem
    {
        public AccountGarbageItem() { GarbageItem = new GarbageItem(); }
        public GarbageItem GarbageItem { get; private set; }
        public int QuantityAtAddress { get; set; }
    }

    public interface IAccountGarbageField
    {
        GarbageField GarbageField { get; }
        int QuantityAtAddress { get; set; }
        ComponentCollection<IAccountGarbageItem> AccountGarbageItems { get; }
    }

    public interface IAddressGarbageField
    {
        GarbageField GarbageField { get; }
        int QuantityAtAddress { get; set; }
        ComponentCollection<IAddressGarbageItem> AddressGarbageItems { get; }
    }

    public class AccountGarbageField : Component, IAccountGarbageField, IAddressGarbageField
    {
        public AccountGarbageField()
        {
            GarbageField = new GarbageField();
            AccountGarbageItems = new ComponentCollection<IAccountGarbageItem>();
            AddressGarbageItems = new ComponentCollection<IAddressGarbageItem>();
        }

        public GarbageField GarbageField { get; private set; }
        public int QuantityAtAddress { get; set; }
        public ComponentCollection<IAccountGarbageItem> AccountGarbageItems { get; private set; }
        public ComponentCollection<IAddressGarbageItem> AddressGarbageItems { get; private set; }

        internal static AccountGarbageField Read(DataRow p_Field, string p_Owner, int p_OwnerKey)
        {
            AccountGarbageField l_Field = new AccountGarbageField { QuantityAtAddress = BillingData.Int(p_Field, "QuantityAtAddress") };
            l_Field.GarbageField.Read(BillingData.Row("GarbageField", "GarbageFieldKey", BillingData.Int(p_Field, "GarbageFieldKey")) ?? p_Field);
            foreach (KeyValuePair<DataRow, DataRow> l_Item in HeldAmounts.ItemsOfField("Garbage", p_Owner, p_OwnerKey, l_Field.GarbageField.GarbageFieldKey))
            {
                AccountGarbageItem l_Held = new AccountGarbageItem { QuantityAtAddress = BillingData.Int(l_Item.Key, "QuantityAtAddress") };
                l_Held.GarbageItem.Read(l_Item.Value);
                l_Field.AccountGarbageItems.Add(l_Held);
                l_Field.AddressGarbageItems.Add(l_Held);
            }
            return l_Field;
        }
    }

    public class AccountGarbageFieldCollection : ComponentCollection<IAccountGarbageField>
    {
        internal void LoadForService(int p_AccountServiceKey)
        {
            Items.Clear();
            Items.AddRange(BillingData.Rows("AccountGarbageField", "AccountServiceKey", p_AccountServiceKey).Select(r => (IAccountGarbageField)AccountGarbageField.Read(r, "Account", p_AccountServiceKey)));
        }

        /// <summary>Writes the garbage amounts of the service: its rows are replaced by the fields and items held.</summary>
        internal void Save(int p_AccountServiceKey)
        {
            HeldAmounts.Save("Garbage", "Account", p_AccountServiceKey, Items.Select(f => (f.GarbageField.GarbageFieldKey, f.QuantityAtAddress,
                f.AccountGarbageItems.Cast<IAccountGarbageItem>().Select(i => (i.GarbageItem.GarbageItemKey, i.QuantityAtAddress)))));
        }
    }

    public class AddressGarbageFieldCollection : ComponentCollection<IAddressGarbageField>
    {
        internal void LoadForAddressService(int p_AddressServiceKey)
        {
            Items.Clear();
            Items.AddRange(BillingData.Rows("AddressGarbageField", "AddressServiceKey", p_AddressServiceKey).Select(r => (IAddressGarbageField)AccountGarbageField.Read(r, "Address", p_AddressServiceKey)));
        }

        /// <summary>Writes the garbage amounts of the address service: its rows are replaced by the fields and items held.</summary>
        internal void Save(int p_AddressServiceKey)
        {
            HeldAmounts.Save("Garbage", "Address", p_AddressServiceKey, Items.Select(f => (f.GarbageField.GarbageFieldKey, f.QuantityAtAddress,
                f.AddressGarbageItems.Cast<IAddressGarbageItem>().Select(i => (i.GarbageItem.GarbageItemKey, i.QuantityAtAddress)))));
        }
    }
}
