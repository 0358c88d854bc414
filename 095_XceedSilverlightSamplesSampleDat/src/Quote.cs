/*
 * Represents a stock quote whose figures can change after creation, announcing each change through
 * INotifyPropertyChanged. Each quote gets a sequential integer identifier from a static counter,
 * and a private setter fixes its symbol at construction. MarketCap is not stored; it is computed
 * from Price and OutstandingShares, so the setters of those two also announce MarketCap.
 * CreateQuote picks a random entry from SampleDataProvider.QuoteValues and a random exchange, then
 * copies the entry's figures into a new quote through the public setters.
 */
using System;
using System.ComponentModel;

namespace Xceed.Silverlight.Samples.SampleData
{
  public class Quote : INotifyPropertyChanged
  {

    /// <summary>
    /// Shared across instances; the post-increment in the constructor hands out 0, 1, 2 and so on
    /// in creation order.
    /// </summary>
    static int QuoteIDCache = 0;
    
    int m_quoteID;
    string m_symbol;
    string m_companyName;
    string m_exchange;
    double m_high;
    double m_low;
    double m_open;
    double m_price;
    double m_peRatio;
    double m_outstandingShares;
    double m_highWeek;
    double m_lowWeek;
    double m_highMonth;
    double m_lowMonth;
    double m_highYtd;
    double m_lowYtd;
    

    public Quote( string symbol, string companyName )
    {
      // The first quote receives 0, which equals the field's default, so that assignment hits the
      // early return and raises nothing.
      this.QuoteID = QuoteIDCache++;
      this.Symbol = symbol;
      this.CompanyName = companyName;
    }

    public int QuoteID
    {
      get
      {
        return m_quoteID;
      }
      internal set //not settable outside of the library
      {
        if( m_quoteID == value )
          return;

        m_quoteID = value;
        this.RaisePropertyChanged( "QuoteID" );
      }
    }

    public string Symbol
    {
      get
      {
        return m_symbol;
      }
      // Private, so only the constructor sets the symbol; it cannot change afterward, even from
      // inside the library.
      private set //not settable outside of the library
      {
        if( m_symbol == value )
          return;

        m_symbol = value;
        this.RaisePropertyChanged( "Symbol" );
      }
    }

    public string CompanyName
    {
      get
      {
        return m_companyName;
      }
      set
      {
        if( m_companyName == value )
          return;

        m_companyName = value;
        this.RaisePropertyChanged( "CompanyName" );
      }
    }

    public string Exchange
    {
      get
      {
        return m_exchange;
      }
      set
      {
        if( m_exchange == value )
          return;

        m_exchange = value;
        this.RaisePropertyChanged( "Exchange" );
      }
    }

    public double High
    {
      get
      {
        return m_high;
      }
      set
      {
        // Doubles compare exactly here, so tiny rounding differences count as changes, and because
        // NaN never equals itself, assigning NaN raises the event every time.
        if( m_high == value )
          return;

        m_high = value;
        this.RaisePropertyChanged( "High" );
      }
    }

    public double Low
    {
      get
      {
        return m_low;
      }
      set
      {
        if( m_low == value )
          return;

        m_low = value;
        this.RaisePropertyChanged( "Low" );
      }
    }

    public double Open
    {
      get
      {
        return m_open;
      }
      set
      {
        if( m_open == value )
          return;

        m_open = value;
        this.RaisePropertyChanged( "Open" );
      }
    }

    public double Price
    {
      get
      {
        return m_price;
      }
      set
      {
        if( m_price == value )
          return;

        m_price = value;
        this.RaisePropertyChanged( "Price" );
        // MarketCap has no setter or field of its own, so listeners bound to it learn of a new
        // price only from this extra notification.
        this.RaisePropertyChanged( "MarketCap" );
      }
    }

    public double PERatio
    {
      get
      {
        return m_peRatio;
      }
      set
      {
        if( m_peRatio == value )
          return;

        m_peRatio = value;
        this.RaisePropertyChanged( "PERatio" );
      }
    }

    public double OutstandingShares
    {
      get
      {
        return m_outstandingShares;
      }
      set
      {
        if( m_outstandingShares == value )
          return;

        m_outstandingShares = value;
        this.RaisePropertyChanged( "OutstandingShares" );
        // A change to either factor changes the product, so MarketCap is announced here as well.
        this.RaisePropertyChanged( "MarketCap" );
      }
    }

    /// <summary>
    /// Computed on every read, so it cannot drift from its inputs; for example, a price of 25.5
    /// with 2,000,000 shares gives 51,000,000.
    /// </summary>
    public double MarketCap
    {
      get
      {
        return this.Price * this.OutstandingShares;
      }
    }


    public double HighWeek
    {
      get
      {
        return m_highWeek;
      }
      set
      {
        if( m_highWeek == value )
          return;

        m_highWeek = value;
        this.RaisePropertyChanged( "HighWeek" );
      }
    }

    public double LowWeek
    {
      get
      {
        return m_lowWeek;
      }
      set
      {
        if( m_lowWeek == value )
          return;

        m_lowWeek = value;
        this.RaisePropertyChanged( "LowWeek" );
      }
    }

    public double HighMonth
    {
      get
      {
        return m_highMonth;
      }
      set
      {
        if( m_highMonth == value )
          return;

        m_highMonth = value;
        this.RaisePropertyChanged( "HighMonth" );
      }
    }

    public double LowMonth
    {
      get
      {
        return m_lowMonth;
      }
      set
      {
        if( m_lowMonth == value )
          return;

        m_lowMonth = value;
        this.RaisePropertyChanged( "LowMonth" );
      }
    }

    public double HighYtd
    {
      get
      {
        return m_highYtd;
      }
      set
      {
        if( m_highYtd == value )
          return;

        m_highYtd = value;
        this.RaisePropertyChanged( "HighYtd" );
      }
    }

    public double LowYtd
    {
      get
      {
        return m_lowYtd;
      }
      set
      {
        if( m_lowYtd == value )
          return;

        m_lowYtd = value;
        this.RaisePropertyChanged( "LowYtd" );
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    void RaisePropertyChanged( string propertyName )
    {
      // Copying to a local keeps a handler removed after the null check from causing a null
      // invocation; unlike Customer, a null property name is passed through unchanged.
      var handler = this.PropertyChanged;

      if( null != handler )
      {
        handler( this, new PropertyChangedEventArgs( propertyName ) );
      }
    }


    public static Quote CreateQuote( Random random, string symbol, string companyName )
    {
      int quoteValueInfosCount = SampleDataProvider.QuoteValues.Length;
      // Next(0, count) excludes the upper bound, so any entry can be chosen, including the last;
      // several quotes may share one entry and its figures, and an empty table makes index 0 out
      // of range.
      var quoteValueInfo = SampleDataProvider.QuoteValues[ random.Next( 0, quoteValueInfosCount ) ];

      var quote = new Quote( symbol, companyName );
      quote.Exchange = SampleDataProvider.ExchangeMarkets[ random.Next( 0, SampleDataProvider.ExchangeMarkets.Length ) ];
      quote.High = quoteValueInfo.High;
      quote.Low = quoteValueInfo.Low;
      quote.Open = quoteValueInfo.Open;
      // Price is set before OutstandingShares, so MarketCap is announced twice, but the new quote
      // has no subscribers yet, so neither notification reaches a handler.
      quote.Price = quoteValueInfo.Price;
      quote.PERatio = quoteValueInfo.PERatio;
      quote.OutstandingShares = quoteValueInfo.OutstandingShares;

      quote.HighWeek = quoteValueInfo.HighWeek;
      quote.LowWeek = quoteValueInfo.LowWeek;
      quote.HighMonth = quoteValueInfo.HighMonth;
      quote.LowMonth = quoteValueInfo.LowMonth;
      quote.HighYtd = quoteValueInfo.HighYtd;
      quote.LowYtd = quoteValueInfo.LowYtd;

      return quote;
    }
  }
}
