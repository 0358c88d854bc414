/*
 * Implements spreadsheet financial functions over formula argument lists: EFFECT, FV, FVSCHEDULE,
 * NPV, PMT, PPMT, IPMT, PV, RATE, SLN, SYD and MIRR. Most entry points first flatten nested
 * arguments into one list. They then convert the values to doubles through
 * MathTrig.CreateDoubleListFromValues, check the argument count, read optional trailing arguments
 * by position with a default of 0, and return a boxed double. PPMT and IPMT get their results by
 * calling Pmt and Fv with newly built argument lists, so they share those functions' sign
 * convention: money paid out is negative and money received is positive. Errors are
 * InvalidDataException, except in RATE (Exception) and MIRR (ArgumentException).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xceed.Workbooks.NET;

namespace Xceed.Workbooks.NET
{
  internal static class Financial
  {
    /// <summary>
    /// EFFECT(nominal_rate, npery) gives the effective annual rate of a nominal rate compounded
    /// npery times a year. Example: rate 0.12 and npery 12 give 1.01^12 - 1, about 0.1268.
    /// </summary>
    internal static object Effect( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );

      IList<double> doubleWrapper = MathTrig.CreateDoubleListFromValues( values, out var dummy );
      if( values.Count != 2 )
        throw new System.IO.InvalidDataException( "EFFECT function must have 2 arguments." );
      if( doubleWrapper[ 0 ] <= 0 || doubleWrapper[ 1 ] <= 0 )
        throw new System.IO.InvalidDataException( "EFFECT function nominal rate and nperys argument must be greater than 0." );

      double rate = doubleWrapper[ 0 ];
      // The int cast truncates toward zero, so an npery of 12.9 compounds 12 times.
      double npery = (int)doubleWrapper[ 1 ];

      return Math.Pow( 1 + rate / npery, npery ) - 1;
    }

    /// <summary>
    /// FV(rate, nper, pmt, [pv], [type]) gives the balance after nper periods of payment pmt on a
    /// starting value pv; type 1 puts each payment at the start of its period.
    /// </summary>
    internal static object Fv( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );

      IList<double> doubleWrapper = MathTrig.CreateDoubleListFromValues( values, out var dummy );
      if( values.Count < 3 || values.Count > 5 )
        throw new System.IO.InvalidDataException( "FV function must have between 3 and 5 arguments. =FV(rate, nper, pmt, [pv], [type])" );

      double rate = doubleWrapper[ 0 ];
      double nper = doubleWrapper[ 1 ];
      double pmt = doubleWrapper[ 2 ];
      double pv = doubleWrapper.Count > 3 ? doubleWrapper[ 3 ] : 0;
      double type = doubleWrapper.Count > 4 ? doubleWrapper[ 4 ] : 0;
      if( type != 0 && type != 1 )
        throw new System.IO.InvalidDataException( "FV function type argument must be 0 or 1.  =FV(rate, nper, pmt, [pv], [type])" );

      // Formula from https://wiki.documentfoundation.org/Documentation/Publications
      // "PMT, FV, PPMT and IPMT Demystified".
      if( rate == 0 )
      {
        // With no interest the balance is the negated sum of the start value and all payments: pv
        // 100, nper 10 and pmt -5 give -100 + 50 = -50.
        return -pv - nper * pmt;
      }
      else
      {
        // The start value is compounded over nper periods. The payments form an annuity
        // ((1+rate)^nper - 1) / rate, scaled by (1 + rate) when type is 1 because each payment
        // then earns one extra period. Example: rate 0.1, nper 2, pmt -100, pv 0 and type 0 give
        // 100 * 0.21 / 0.1 = 210.
        return ( -pv * Math.Pow( 1 + rate, nper ) - pmt * ( 1 + rate * type ) * ( ( Math.Pow( 1 + rate, nper ) - 1 ) / rate ) );
      }
    }

    /// <summary>
    /// FVSCHEDULE(principal, rate1, rate2, ...) compounds the principal by each rate in turn.
    /// </summary>
    internal static object FVSchedule( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );

      List<double> doubleWrapper = MathTrig.CreateDoubleListFromValues( values, out var containsDatetime );
      // The out flag reports whether any argument was a date or time, and this function refuses
      // such input.
      if( containsDatetime )
      {
        throw new System.IO.InvalidDataException( "FVSCHEDULE function does not support DateTime values." );
      }

      if( values.Count < 2 )
        throw new System.IO.InvalidDataException( "FVSCHEDULE function must have at least 2 arguments. =FVSCHEDULE( principal, schedule1, schedule2 [...], )" );

      double principal = doubleWrapper[ 0 ];
      // Every value after the first is a rate, so two arguments give a schedule of one rate.
      double[] interestRates = doubleWrapper.GetRange( 1, doubleWrapper.Count - 1 ).ToArray();

      double futureValue = principal;
      for( int i = 0; i < interestRates.Length; i++ )
      {
        // Rates apply one after another: principal 1000 with rates 0.1 and 0.2 gives 1000 * 1.1 *
        // 1.2 = 1320.
        futureValue *= ( 1 + interestRates[ i ] );
      }
      return futureValue;
    }

    /// <summary>
    /// NPV(rate, value1, ...) discounts each cash flow by its position. The first flow is
    /// discounted by one full period, because there is no time-zero flow.
    /// </summary>
    internal static object Npv( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );

      List<double> doubleWrapper;
      if( values.Count < 2 )
        throw new System.IO.InvalidDataException( "NPV function must have at least 2 arguments. =NPV(rate, value1, [value2], …)" );

      doubleWrapper = MathTrig.CreateDoubleListFromValues( values, out var dummy);

      double rate = doubleWrapper[ 0 ];
      double[] cashFlows = doubleWrapper.GetRange( 1, doubleWrapper.Count - 1 ).ToArray();

      double npv = 0;
      for( int i = 0; i < cashFlows.Length; i++ )
      {
        // The i-th flow is divided by (1 + rate)^(i + 1): rate 0.1 with flows 110 and 121 gives
        // 100 + 100 = 200.
        npv += cashFlows[ i ] / Math.Pow( ( 1 + rate ), ( i + 1 ) );
      }

      return npv;
    }

    /// <summary>
    /// PMT(rate, nper, pv, [fv], [type]) gives the level payment per period that moves a start
    /// value pv to fv over nper periods; the result has the opposite sign to pv.
    /// </summary>
    internal static object Pmt( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );

      IList<double> doubleWrapper = MathTrig.CreateDoubleListFromValues( values, out var dummy );

      if( values.Count < 3 || values.Count > 5 )
        throw new System.IO.InvalidDataException( "PMT function must have between 3 and 5 arguments. =PMT(rate, nper, pv, [fv], [type])" );

      double rate = doubleWrapper[ 0 ];
      double nper = doubleWrapper[ 1 ];
      double pv = doubleWrapper[ 2 ];
      double fv = doubleWrapper.Count > 3 ? doubleWrapper[ 3 ] : 0;
      double type = doubleWrapper.Count > 4 ? doubleWrapper[ 4 ] : 0;

      // Without interest the total is spread evenly: pv 1200 over 12 periods gives -100.
      if( rate == 0 )
        return -( ( pv + fv ) / nper );

      // This is the annuity equation solved for the payment; (1 + rate*type) removes one period of
      // interest for start-of-period payments. Example: rate 0.1, nper 2, pv 100, fv 0 and type 0
      // give -(121 * 0.1) / 0.21, about -57.62.
      return (-(pv* Math.Pow(1 + rate, nper) + fv)* rate) / ((1 + rate* type) * (Math.Pow(1 + rate, nper) - 1));
    }

    /// <summary>
    /// PPMT(rate, per, nper, pv, [fv], [type]) gives the principal part of the payment in period
    /// per, taken from the balances that Fv reports before and after that period.
    /// </summary>
    internal static object Ppmt( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );

      IList<double> doubleWrapper = MathTrig.CreateDoubleListFromValues( values, out var dummy );
      if( values.Count < 4 || values.Count > 6 )
        throw new System.IO.InvalidDataException( "PPMT function must have between 4 and 6 arguments. =PPMT(rate, per, nper, pv, [fv], [type])" );

      double rate = doubleWrapper[ 0 ];
      double per = doubleWrapper[ 1 ];
      double nper = doubleWrapper[ 2 ];
      double pv = doubleWrapper[ 3 ];
      double fv = doubleWrapper.Count > 4 ? doubleWrapper[ 4 ] : 0;
      double type = doubleWrapper.Count > 5 ? doubleWrapper[ 5 ] : 0;

      if (type != 0 && type != 1)
        throw new System.IO.InvalidDataException("PPMT: 'type' must be 0 (end-of-period) or 1 (beginning-of-period). Currently: " + type.ToString());

      if ( nper <= 0)
        throw new System.IO.InvalidDataException("PPMT function: 'nper' must be greater than 0. Currently: " + nper.ToString());

      if( pv == 0 )
        throw new System.IO.InvalidDataException("PPMT function: 'pv' (loan amount or present value) cannot be 0.");

      // per is compared as a double, so a fractional period inside 1..nper passes this check.
      if (per < 1 || per > nper)
        throw new System.IO.InvalidDataException("PPMT function period must be greater than or equal to 1 and less than or equal to nper.");

      // With no interest every payment is all principal, so it equals an even share of pv + fv.
      if (rate == 0)
        return -( pv + fv ) / nper;

      // The future value of the previous payment.
      if ( type == 1 && per == 1 )
      {
        // A start-of-period first payment falls before any interest accrues, so the whole payment
        // is principal.
        return Pmt( new List<object>() { rate, nper, pv, fv, type } );
      }

      // Principal paid in a period is the drop in remaining balance: the balance after per - 1
      // periods minus the balance after per periods, divided by (1 + rate) for start-of-period payments.
      double fvPreviousPeriod = Convert.ToDouble( Fv( new List<object>()
      {
        rate, per - 1, Pmt(new List<object>() { rate, nper, pv, fv, type }), pv, type
      } ) );

      // Pmt is recomputed with the same arguments for each Fv call, so both balances use the same
      // payment. Example: rate 0.1, nper 2, pv 100, per 1 and type 0 give Fv -100 after 0 periods
      // and about -52.38 after 1 period, so the principal is about -47.62.
      return ( fvPreviousPeriod - Convert.ToDouble( Fv( new List<object>()
      {
        rate, per, Pmt(new List<object>() { rate, nper, pv, fv, type }), pv, type
      } ) ) ) / ( 1 + rate * type );
    }

    /// <summary>
    /// IPMT(rate, per, nper, pv, [fv], [type]) gives the interest part of the payment in period
    /// per. In the rate 0.1, nper 2, pv 100 example, the first period's interest is -100 * 0.1 =
    /// -10, which with the PPMT principal of about -47.62 makes up the payment of about -57.62.
    /// </summary>
    internal static object Ipmt( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );

      IList<double> doubleWrapper = MathTrig.CreateDoubleListFromValues( values, out var dummy );
      if( values.Count < 4 || values.Count > 6 )
        throw new System.IO.InvalidDataException( "IPMT function must have between 4 and 6 arguments. =IPMT(rate, per, nper, pv, [fv], [type])" );

      double rate = doubleWrapper[ 0 ];
      double per = doubleWrapper[ 1 ];
      double nper = doubleWrapper[ 2 ];
      double pv = doubleWrapper[ 3 ];
      double fv = doubleWrapper.Count > 4 ? doubleWrapper[ 4 ] : 0;
      double type = doubleWrapper.Count > 5 ? doubleWrapper[ 5 ] : 0;

      // Any nper of 0 or less fails this check already, because per must then be below 1 or above
      // nper.
      if (per < 1 || per > nper)
        throw new System.IO.InvalidDataException("IPMT function : period (per) must be greater than or equal to 1 and less than or equal to nper.");

      if (nper <= 0)
        throw new System.IO.InvalidDataException("IPMT function: 'nper' must be greater than 0. Currently: " + nper.ToString());

      if (pv == 0)
        throw new System.IO.InvalidDataException("IPMT function: 'pv' (loan amount or present value) cannot be 0.");

      if ( type == 1 && per == 1 )
      {
        // A start-of-period payment in the first period comes before any interest has accrued, so
        // its interest part is zero.
        return 0;
      }

      // Interest is the balance after per - 1 periods times the rate, divided by (1 + rate) for
      // start-of-period payments; its sign follows the sign of FV.
      return Convert.ToDouble(Fv(new List<object>() { rate, per - 1, Pmt(new List<object>() { rate, nper, pv, fv, type })
          , pv, type })) * rate / (1 + rate * type);
    }

    /// <summary>
    /// PV(rate, nper, pmt, [fv], [type]) gives the value today of nper payments of pmt plus a final
    /// amount fv, returned with the opposite sign.
    /// </summary>
    internal static object Pv( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );
      IList<double> doubleWrapper = MathTrig.CreateDoubleListFromValues( values, out var dummy );

      if( values.Count < 3 || values.Count > 5 )
        throw new System.IO.InvalidDataException( "PV function must have between 3 and 5 arguments. =PV(rate, nper, pmt, [fv], [type])" );

      double rate = doubleWrapper[ 0 ];
      double nper = doubleWrapper[ 1 ];
      double pmt = doubleWrapper[ 2 ];
      double fv = doubleWrapper.Count > 3 ? doubleWrapper[ 3 ] : 0;
      double type = doubleWrapper.Count > 4 ? doubleWrapper[ 4 ] : 0;
      if( type != 0 && type != 1 )
        throw new System.IO.InvalidDataException( "PV function type argument must be 0 or 1.  =FV(rate, nper, pmt, [pv], [type])" );

      // If rate = 0, then the formula is PV = -(PMT * NPER + FV)
      if( rate == 0 )
      {
        return -( pmt * nper + fv );
      }

      // Discounts the annuity of payments and the final amount to today. Example: rate 0.1, nper
      // 2, pmt about -57.62 and fv 0 give about -57.62 * 1.7355 = -100, so 100 is returned; this
      // reverses the PMT example.
      double pvResult = pmt * ( 1 + rate * type ) * ( 1 - Math.Pow( 1 + rate, -nper ) ) / rate + fv / Math.Pow( 1 + rate, nper );

      return -pvResult;
    }

    /// <summary>
    /// Finds the per-period rate r by Newton-Raphson. f(r) is the present-value balance of the
    /// payments, pv and fv, and it is zero at the answer; df is its derivative with respect to r.
    /// Each step replaces r with r - f/df and stops once a step is smaller than tol; if maxIter
    /// steps pass without that, a plain Exception is thrown.
    /// </summary>
    private static double Rate(double nper, double pmt, double pv, double fv = 0, double type = 0, double guess = 0.1, double tol = 0.000001, int maxIter = 100)
    {
      double r = guess;

      // Use Newton-Raphson method to find the rate.
      // Code example here: https://goodcalculators.com/how-to-calculate-the-internal-rate-of-return-mathematical-approach/
      for (int i = 0; i < maxIter; i++)
      {
        double f = pmt * ((1 + r * type) / r) * (1 - Math.Pow(1 + r, -nper)) + pv + fv * Math.Pow(1 + r, -nper);
        double df = -pmt / (r * r) * (1 - Math.Pow(1 + r, -nper)) + pmt * (1 + r * type) / r * (Math.Pow(1 + r, -nper - 1) * nper) - fv * Math.Pow(1 + r, -nper) * nper / (1 + r);

        double rn = r - f / df;
        if (Math.Abs(rn - r) < tol)
          return rn;

        r = rn;
      }
      throw new System.Exception("Rate calculation did not converge.");
    }

    /// <summary>
    /// RATE(nper, pmt, pv, [fv], [type]) reads the arguments by position and hands them to the
    /// Newton-Raphson overload with tolerance 1e-6 and at most 100 steps.
    /// </summary>
    internal static object Rate(IList<object> values)
    {
      values = EnumerableHelper.FlattenedList(values);

      if (values.Count < 3 || values.Count > 5)
        throw new System.IO.InvalidDataException("PV function must have between 3 and 5 arguments. =PV(rate, nper, pmt, [fv], [type])");

      IList<double> doubleWrapper = MathTrig.CreateDoubleListFromValues(values, out var dummy);
      double nper = doubleWrapper[0];
      double pmt = doubleWrapper[1];
      double pv = doubleWrapper[2];
      double fv = doubleWrapper.Count > 3 ? doubleWrapper[3] : 0;
      double type = doubleWrapper.Count > 4 ? doubleWrapper[4] : 0;
      double guess  = doubleWrapper.Count > 5 ? doubleWrapper[5] : 0.10;

      return Rate(nper, pmt, pv, fv, type, guess, 1e-6, 100);
    }

    /// <summary>
    /// SLN(cost, salvage, life) gives equal depreciation per period; for example cost 1000, salvage
    /// 100 and life 9 give 100.
    /// </summary>
    internal static object Sln(IList<object> values)
    {
      values = EnumerableHelper.FlattenedList(values);
      if (values.Count != 3)
        throw new System.IO.InvalidDataException("SLN function must have 3 arguments. =SLN(cost, salvage, life).");

      IList<double> doubleWrapper = MathTrig.CreateDoubleListFromValues(values, out var dummy);

      double cost = doubleWrapper[0];
      double salvage = doubleWrapper[1];
      double life = doubleWrapper[2];

      // SLN = (cost - salvage) / life
      return (cost - salvage) / life;
    }

    /// <summary>
    /// SYD(cost, salvage, life, period) gives sum-of-years'-digits depreciation. The weight (life -
    /// period + 1) shrinks each period, and life*(life+1)/2 is the sum of all the weights.
    /// </summary>
    internal static object Syd(IList<object> values)
    {
      values = EnumerableHelper.FlattenedList(values);
      if (values.Count != 4)
        throw new System.IO.InvalidDataException("SYD function must have 4 arguments. =SYD(cost, salvage, life, period)");

      IList<double> doubleWrapper = MathTrig.CreateDoubleListFromValues(values, out var dummy);
      
      double cost = doubleWrapper[0];
      double salvage = doubleWrapper[1];
      double life = doubleWrapper[2];
      // Example: cost 1000, salvage 100 and life 3 give 900 * 3 * 2 / 12 = 450 for period 1, then
      // 300 and 150 for periods 2 and 3.
      double period = doubleWrapper[3];

      // SYD = (cost - salvage) * (life - period + 1) * 2 / (life * (life + 1))
      return (cost - salvage) * (life - period + 1) * 2 / (life * (life + 1));
    }

    /// <summary>
    /// MIRR(values, finance_rate, reinvest_rate): values[0] is the cash-flow range, and the two
    /// rates are read straight from values[1] and values[2] without flattening. Outflows are
    /// discounted to the start at the finance rate and inflows compounded to the last period at the
    /// reinvestment rate. The result is the rate that links the two over n - 1 periods.
    /// </summary>
    internal static object Mirr(IList<object> values)
    {
      IEnumerable<object> flatCashFlowValues = EnumerableHelper.Flatten(values[0]);
      // A single value is converted directly rather than through the list helper, and it then
      // fails the count check below.
      IList<double> doubleWrapper = (flatCashFlowValues.Count() <= 1) ? (new List<double>() { Convert.ToDouble(flatCashFlowValues.First()) }) : MathTrig.CreateDoubleListFromValues(flatCashFlowValues.ToList(), out var dummy);

      var cashFlows = doubleWrapper;
      double financeRate = Convert.ToDouble(values[1]);
      double reinvestmentRate = Convert.ToDouble(values[2]);

      if (cashFlows == null || cashFlows.Count < 2)
      {
        throw new ArgumentException("Cash flows must contain at least one inflow and one outflow.");
      }

      // Calculate the present value of the negative cash flows, discounted at the finance rate
      double negativeCashFlows = 0;
      for (int i = 0; i < cashFlows.Count; i++)
      {
        if (cashFlows[i] < 0) negativeCashFlows += cashFlows[i] / Math.Pow(1 + financeRate, i);
      }

      // Calculate the future value of the positive cash flows, compounded at the reinvestment rate
      double positiveCashFlows = 0;
      for (int i = 0; i < cashFlows.Count; i++)
      {
        // Example: flows -100, 0 and 121 with both rates 0 give outflows -100 and inflows 121, so
        // the result is (121 / 100)^(1/2) - 1 = 0.1.
        if (cashFlows[i] > 0) positiveCashFlows += cashFlows[i] * Math.Pow(1 + reinvestmentRate, cashFlows.Count - 1 - i);
      }

      // Without both an outflow and an inflow, the ratio below would be zero or divide by zero, so
      // such input is rejected.
      if (negativeCashFlows == 0 || positiveCashFlows == 0)
      {
        throw new ArgumentException("Cash flows must contain at least one inflow and one outflow.");
      }

      // Solve for the modified internal rate of return using the formula.
      return Math.Pow(-positiveCashFlows / negativeCashFlows, 1.0 / (cashFlows.Count - 1)) - 1;
    }

  }
}
