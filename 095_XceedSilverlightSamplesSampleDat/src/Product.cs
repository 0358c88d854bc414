/*
 * Models a product with change notification on every property, numbered from a static counter at
 * construction. Each setter compares with the stored value and calls RaisePropertyChanged only on
 * a change. Clone copies all backing fields straight across without raising events, keeping the
 * source's ProductID.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace Xceed.Silverlight.Samples.SampleData
{
  public class Product : INotifyPropertyChanged
  {
    /// <summary>
    /// Next ID to hand out, shared by all Product instances.
    /// </summary>
    private static int ProductIDCache;

    private int m_ProductID;
    private string m_productName;
    private int m_supplierID;
    private Supplier m_supplier;
    private int m_categoryID;
    private Category m_category;
    private string m_quantityPerUnit;
    private double m_unitPrice;
    private int m_unitsInStock;
    private int m_unitsOnOrder;
    private int m_reorderLevel;
    private DateTime? m_reorderDate;
    private bool m_discontinued;
    private byte[] m_photo;

    public Product()
    {
      // Post-increment gives the first product ID 0 and the second ID 1; since m_ProductID starts
      // at 0, the first product raises no ProductID notification, though with no handlers yet none
      // could be received.
      this.ProductID = ProductIDCache++;
    }

    public int ProductID
    {
      get { return m_ProductID; }
      // Only code in this assembly can renumber a product; others can only read the ID.
      internal set
      {
        if( m_ProductID != value )
        {
          m_ProductID = value;
          RaisePropertyChanged( "ProductID" );
        }
      }
    }

    public string ProductName
    {
      get { return m_productName; }
      set
      {
        if( m_productName != value )
        {
          m_productName = value;
          RaisePropertyChanged( "ProductName" );
        }
      }
    }

    public int SupplierID
    {
      get { return m_supplierID; }
      set
      {
        if( m_supplierID != value )
        {
          m_supplierID = value;
          RaisePropertyChanged( "SupplierID" );
        }
      }
    }

    public Supplier Supplier
    {
      get { return m_supplier; }
      set
      {
        if( m_supplier != value )
        {
          m_supplier = value;
          RaisePropertyChanged( "Supplier" );
        }
      }
    }

    public int CategoryID
    {
      get { return m_categoryID; }
      set
      {
        if( m_categoryID != value )
        {
          m_categoryID = value;
          RaisePropertyChanged( "CategoryID" );
        }
      }
    }

    public Category Category
    {
      get { return m_category; }
      set
      {
        if( m_category != value )
        {
          m_category = value;
          RaisePropertyChanged( "Category");
        }
      }
    }

    public string QuantityPerUnit
    {
      get { return m_quantityPerUnit; }
      set
      {
        if( m_quantityPerUnit != value )
        {
          m_quantityPerUnit = value;
          RaisePropertyChanged( "QuantityPerUnit" );
        }
      }
    }

    public double UnitPrice
    {
      get { return m_unitPrice; }
      set
      {
        if( m_unitPrice != value )
        {
          m_unitPrice = value;
          RaisePropertyChanged( "UnitPrice" );
        }
      }
    }

    public int UnitsInStock
    {
      get { return m_unitsInStock; }
      set
      {
        if( m_unitsInStock != value )
        {
          m_unitsInStock = value;
          RaisePropertyChanged( "UnitsInStock" );
        }
      }
    }

    public int UnitsOnOrder
    {
      get { return m_unitsOnOrder; }
      set
      {
        if( m_unitsOnOrder != value )
        {
          m_unitsOnOrder = value;
          RaisePropertyChanged( "UnitsOnOrder" );
        }
      }
    }

    public int ReorderLevel
    {
      get { return m_reorderLevel; }
      set
      {
        if( m_reorderLevel != value )
        {
          m_reorderLevel = value;
          RaisePropertyChanged( "ReorderLevel" );
        }
      }
    }

    /// <summary>
    /// Lifted nullable comparison: null to null raises nothing, while null to a date or the reverse
    /// raises ReorderDate.
    /// </summary>
    public DateTime? ReorderDate
    {
      get { return m_reorderDate; }
      set
      {
        if( m_reorderDate != value )
        {
          m_reorderDate = value;
          RaisePropertyChanged( "ReorderDate" );
        }
      }
    }

    public bool Discontinued
    {
      get { return m_discontinued; }
      set
      {
        if( m_discontinued != value )
        {
          m_discontinued = value;
          RaisePropertyChanged( "Discontinued" );
        }
      }
    }

    public byte[] Photo
    {
      get { return m_photo; }
      set
      {
        // Arrays compare by reference: editing the bytes in place raises nothing, while a new
        // array with the same bytes still raises Photo.
        if( m_photo != value )
        {
          m_photo = value;
          RaisePropertyChanged( "Photo" );
        }
      }
    }

    /// <summary>
    /// Filling fields directly skips the setters, so the clone starts silent and without the
    /// source's subscribers. Its constructor consumes one ID from ProductIDCache before the
    /// source's ID overwrites it, so the two products then share one ProductID.
    /// </summary>
    public Product Clone()
    {
      Product _clone = new Product();

      _clone.m_categoryID = this.m_categoryID;
      // Category and Supplier are assigned as they are, not recreated.
      _clone.m_category = this.m_category;
      _clone.m_discontinued = this.m_discontinued;
      // The same byte array is assigned, not copied, so changing its bytes through either product
      // shows in both.
      _clone.m_photo = this.m_photo;
      _clone.m_ProductID = this.m_ProductID;
      _clone.m_productName = this.m_productName;
      _clone.m_quantityPerUnit = this.m_quantityPerUnit;
      _clone.m_reorderDate = this.m_reorderDate;
      _clone.m_reorderLevel = this.m_reorderLevel;
      _clone.m_supplierID = this.m_supplierID;
      _clone.m_supplier = this.m_supplier;
      _clone.m_unitPrice = this.m_unitPrice;
      _clone.m_unitsInStock = this.m_unitsInStock;
      _clone.m_unitsOnOrder = this.m_unitsOnOrder;

      return _clone;
    }

    #region INotifyPropertyChanged Members
    public event PropertyChangedEventHandler PropertyChanged;
    private void RaisePropertyChanged( string propertyName )
    {
      // A null name goes out as an empty string, which bindings read as every property having
      // changed; with no subscribers the method returns before building event args.
      if( propertyName == null )
        propertyName = string.Empty;

      if( PropertyChanged == null )
        return;

      this.PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
    }
    #endregion
  }
}
