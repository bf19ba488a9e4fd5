/*
 * Holds one account-funds reply as forty-one flat fields (forty doubles and one string) and moves
 * it between C# objects and the protobuf binary format. Input arrives through the static Parser or
 * MergeFrom(CodedInputStream). Both end in InternalMergeFrom, which matches each tag and assigns
 * the value through the public setter. Output leaves through WriteTo, which calls InternalWriteTo;
 * CalculateSize must predict exactly the same byte count. A zero double or an empty TradeDay
 * counts as absent: it is never written, never merged over another value and never hashed. Tags
 * the class does not know go into an unknown-field set, so they survive a read-and-write round
 * trip.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Futures {

  #region Messages

  /// <summary>
  /// Sealed, so no subclass can add state that Equals, GetHashCode, Clone or the serializers would
  /// ignore. IBufferMessage lets the library's span-based readers and writers call InternalWriteTo
  /// and InternalMergeFrom directly.
  /// </summary>
  public sealed class FuturesQueryMoneyReply : pb::IMessage<FuturesQueryMoneyReply>
      , pb::IBufferMessage
  {
    /// <summary>
    /// One parser serves all threads; for each parse its factory builds a fresh empty instance, and
    /// the input is then merged into that instance, so parsing never touches an existing message.
    /// </summary>
    private static readonly pb::MessageParser<FuturesQueryMoneyReply> _parser = new pb::MessageParser<FuturesQueryMoneyReply>(() => new FuturesQueryMoneyReply());
    /// <summary>
    /// Stays null until the parser meets an unrecognized tag or a merge brings unknown fields in.
    /// Every use below checks for null or hands the field to a UnknownFieldSet helper, so a null
    /// set means there are no extra bytes to write, size or hash.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    /// <summary>
    /// DebuggerNonUserCodeAttribute, here and on every member, makes the debugger step over these
    /// members by default.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<FuturesQueryMoneyReply> Parser { get { return _parser; } }

    /// <summary>
    /// Reflection metadata for this message. JsonFormatter in ToString and other descriptor-driven
    /// tools rely on it to find field names and numbers.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Picks the entry at index 5 of the file descriptor's message list. The index follows the
      // order in which messages are declared in the schema, so reordering messages there changes
      // which descriptor this returns.
      get { return global::Futures.FuturesReflection.Descriptor.MessageTypes[5]; }
    }

    /// <summary>
    /// Explicit interface member, so code holding an IMessage reaches the same static descriptor.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    /// <summary>
    /// Leaves every double at 0 and TradeDay at "", which are exactly the values the writer skips;
    /// a new instance therefore serializes to zero bytes.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public FuturesQueryMoneyReply() {
    }

    /// <summary>
    /// Copy constructor used by Clone. Every known field is a double or an immutable string, so
    /// plain assignment makes the copy independent of the source.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public FuturesQueryMoneyReply(FuturesQueryMoneyReply other) : this() {
      usable_ = other.usable_;
      balance_ = other.balance_;
      preCredit_ = other.preCredit_;
      preDeposit_ = other.preDeposit_;
      preBalance_ = other.preBalance_;
      preMargin_ = other.preMargin_;
      deposit_ = other.deposit_;
      withdraw_ = other.withdraw_;
      frozenMargin_ = other.frozenMargin_;
      frozencash_ = other.frozencash_;
      frozenCommission_ = other.frozenCommission_;
      currMargin_ = other.currMargin_;
      cashIn_ = other.cashIn_;
      commission_ = other.commission_;
      closeProfit_ = other.closeProfit_;
      positionProfit_ = other.positionProfit_;
      withdrawQuota_ = other.withdrawQuota_;
      reserve_ = other.reserve_;
      // Strings are immutable, so sharing the reference is enough; a later assignment on either
      // message cannot change the other.
      tradeDay_ = other.tradeDay_;
      credit_ = other.credit_;
      mortgage_ = other.mortgage_;
      exchangeMargin_ = other.exchangeMargin_;
      exchangeDeliveryMargin_ = other.exchangeDeliveryMargin_;
      reserveBalance_ = other.reserveBalance_;
      preFundMortgageIn_ = other.preFundMortgageIn_;
      preFundMortgageOut_ = other.preFundMortgageOut_;
      fundMortgageIn_ = other.fundMortgageIn_;
      fundMortgageOut_ = other.fundMortgageOut_;
      fundMortgageAvailable_ = other.fundMortgageAvailable_;
      mortgageableFund_ = other.mortgageableFund_;
      specProductMargin_ = other.specProductMargin_;
      specProductFrozenMargin_ = other.specProductFrozenMargin_;
      specProductCommission_ = other.specProductCommission_;
      specProductFrozenCommission_ = other.specProductFrozenCommission_;
      specProductPositionProfit_ = other.specProductPositionProfit_;
      specProductCloseProfit_ = other.specProductCloseProfit_;
      specProductPositionProfitByAlg_ = other.specProductPositionProfitByAlg_;
      specProductExchangeMargin_ = other.specProductExchangeMargin_;
      frozenSwap_ = other.frozenSwap_;
      remainSwap_ = other.remainSwap_;
      preMortgage_ = other.preMortgage_;
      // The unknown fields go through UnknownFieldSet.Clone instead of being assigned, so the two
      // messages do not share one set that a later merge would change in both.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    /// <summary>
    /// Returns a fresh, independent instance built by the copy constructor above.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public FuturesQueryMoneyReply Clone() {
      return new FuturesQueryMoneyReply(this);
    }

    /// <summary>
    /// Each constant is the schema field number. On the wire a double's tag is (number &lt;&lt; 3)
    /// | 1, the 1 marking a fixed 64-bit value; for field 1 that gives 8 + 1 = 9, the tag used in
    /// InternalWriteTo and InternalMergeFrom.
    /// </summary>
    public const int UsableFieldNumber = 1;
    /// <summary>
    /// Default 0. The wire format has no presence flag for this field, so a reply that really
    /// carries 0 cannot be told apart from one that left it out.
    /// </summary>
    private double usable_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double Usable {
      get { return usable_; }
      set {
        usable_ = value;
      }
    }

    public const int BalanceFieldNumber = 2;
    private double balance_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double Balance {
      get { return balance_; }
      set {
        balance_ = value;
      }
    }

    public const int PreCreditFieldNumber = 3;
    private double preCredit_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double PreCredit {
      get { return preCredit_; }
      set {
        preCredit_ = value;
      }
    }

    public const int PreDepositFieldNumber = 4;
    private double preDeposit_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double PreDeposit {
      get { return preDeposit_; }
      set {
        preDeposit_ = value;
      }
    }

    public const int PreBalanceFieldNumber = 5;
    private double preBalance_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double PreBalance {
      get { return preBalance_; }
      set {
        preBalance_ = value;
      }
    }

    public const int PreMarginFieldNumber = 6;
    private double preMargin_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double PreMargin {
      get { return preMargin_; }
      set {
        preMargin_ = value;
      }
    }

    public const int DepositFieldNumber = 7;
    private double deposit_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double Deposit {
      get { return deposit_; }
      set {
        deposit_ = value;
      }
    }

    public const int WithdrawFieldNumber = 8;
    private double withdraw_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double Withdraw {
      get { return withdraw_; }
      set {
        withdraw_ = value;
      }
    }

    public const int FrozenMarginFieldNumber = 9;
    private double frozenMargin_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double FrozenMargin {
      get { return frozenMargin_; }
      set {
        frozenMargin_ = value;
      }
    }

    public const int FrozencashFieldNumber = 10;
    private double frozencash_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double Frozencash {
      get { return frozencash_; }
      set {
        frozencash_ = value;
      }
    }

    public const int FrozenCommissionFieldNumber = 11;
    private double frozenCommission_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double FrozenCommission {
      get { return frozenCommission_; }
      set {
        frozenCommission_ = value;
      }
    }

    public const int CurrMarginFieldNumber = 12;
    private double currMargin_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double CurrMargin {
      get { return currMargin_; }
      set {
        currMargin_ = value;
      }
    }

    public const int CashInFieldNumber = 13;
    private double cashIn_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double CashIn {
      get { return cashIn_; }
      set {
        cashIn_ = value;
      }
    }

    public const int CommissionFieldNumber = 14;
    private double commission_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double Commission {
      get { return commission_; }
      set {
        commission_ = value;
      }
    }

    public const int CloseProfitFieldNumber = 15;
    private double closeProfit_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double CloseProfit {
      get { return closeProfit_; }
      set {
        closeProfit_ = value;
      }
    }

    /// <summary>
    /// Field 16 is the first whose tag no longer fits in one byte: (16 &lt;&lt; 3) | 1 = 129, which
    /// is above 127. From here on each tag costs two bytes, which is why CalculateSize switches
    /// from 1 + 8 to 2 + 8.
    /// </summary>
    public const int PositionProfitFieldNumber = 16;
    private double positionProfit_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double PositionProfit {
      get { return positionProfit_; }
      set {
        positionProfit_ = value;
      }
    }

    public const int WithdrawQuotaFieldNumber = 17;
    private double withdrawQuota_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double WithdrawQuota {
      get { return withdrawQuota_; }
      set {
        withdrawQuota_ = value;
      }
    }

    public const int ReserveFieldNumber = 18;
    private double reserve_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double Reserve {
      get { return reserve_; }
      set {
        reserve_ = value;
      }
    }

    /// <summary>
    /// The only non-double field. Its wire type is 2 (length-delimited), so its tag is (19 &lt;&lt;
    /// 3) | 2 = 154 rather than the | 1 form used by the other fields.
    /// </summary>
    public const int TradeDayFieldNumber = 19;
    /// <summary>
    /// Starts as "" rather than null, so the Length checks in GetHashCode, InternalWriteTo,
    /// CalculateSize and MergeFrom can run on a new instance.
    /// </summary>
    private string tradeDay_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string TradeDay {
      get { return tradeDay_; }
      set {
        // CheckNotNull throws ArgumentNullException on null. This keeps the field non-null at all
        // times, which every Length check in this class relies on; to clear the value, assign "".
        tradeDay_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    public const int CreditFieldNumber = 20;
    private double credit_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double Credit {
      get { return credit_; }
      set {
        credit_ = value;
      }
    }

    public const int MortgageFieldNumber = 21;
    private double mortgage_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double Mortgage {
      get { return mortgage_; }
      set {
        mortgage_ = value;
      }
    }

    public const int ExchangeMarginFieldNumber = 22;
    private double exchangeMargin_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double ExchangeMargin {
      get { return exchangeMargin_; }
      set {
        exchangeMargin_ = value;
      }
    }

    public const int ExchangeDeliveryMarginFieldNumber = 23;
    private double exchangeDeliveryMargin_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double ExchangeDeliveryMargin {
      get { return exchangeDeliveryMargin_; }
      set {
        exchangeDeliveryMargin_ = value;
      }
    }

    public const int ReserveBalanceFieldNumber = 24;
    private double reserveBalance_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double ReserveBalance {
      get { return reserveBalance_; }
      set {
        reserveBalance_ = value;
      }
    }

    public const int PreFundMortgageInFieldNumber = 25;
    private double preFundMortgageIn_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double PreFundMortgageIn {
      get { return preFundMortgageIn_; }
      set {
        preFundMortgageIn_ = value;
      }
    }

    public const int PreFundMortgageOutFieldNumber = 26;
    private double preFundMortgageOut_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double PreFundMortgageOut {
      get { return preFundMortgageOut_; }
      set {
        preFundMortgageOut_ = value;
      }
    }

    public const int FundMortgageInFieldNumber = 27;
    private double fundMortgageIn_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double FundMortgageIn {
      get { return fundMortgageIn_; }
      set {
        fundMortgageIn_ = value;
      }
    }

    public const int FundMortgageOutFieldNumber = 28;
    private double fundMortgageOut_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double FundMortgageOut {
      get { return fundMortgageOut_; }
      set {
        fundMortgageOut_ = value;
      }
    }

    public const int FundMortgageAvailableFieldNumber = 29;
    private double fundMortgageAvailable_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double FundMortgageAvailable {
      get { return fundMortgageAvailable_; }
      set {
        fundMortgageAvailable_ = value;
      }
    }

    public const int MortgageableFundFieldNumber = 30;
    private double mortgageableFund_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double MortgageableFund {
      get { return mortgageableFund_; }
      set {
        mortgageableFund_ = value;
      }
    }

    public const int SpecProductMarginFieldNumber = 31;
    private double specProductMargin_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double SpecProductMargin {
      get { return specProductMargin_; }
      set {
        specProductMargin_ = value;
      }
    }

    /// <summary>
    /// Field 32 moves into the second byte's higher range: (32 &lt;&lt; 3) | 1 = 257, written as
    /// the varint bytes 129, 2, as shown in InternalWriteTo.
    /// </summary>
    public const int SpecProductFrozenMarginFieldNumber = 32;
    private double specProductFrozenMargin_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double SpecProductFrozenMargin {
      get { return specProductFrozenMargin_; }
      set {
        specProductFrozenMargin_ = value;
      }
    }

    public const int SpecProductCommissionFieldNumber = 33;
    private double specProductCommission_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double SpecProductCommission {
      get { return specProductCommission_; }
      set {
        specProductCommission_ = value;
      }
    }

    public const int SpecProductFrozenCommissionFieldNumber = 34;
    private double specProductFrozenCommission_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double SpecProductFrozenCommission {
      get { return specProductFrozenCommission_; }
      set {
        specProductFrozenCommission_ = value;
      }
    }

    public const int SpecProductPositionProfitFieldNumber = 35;
    private double specProductPositionProfit_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double SpecProductPositionProfit {
      get { return specProductPositionProfit_; }
      set {
        specProductPositionProfit_ = value;
      }
    }

    public const int SpecProductCloseProfitFieldNumber = 36;
    private double specProductCloseProfit_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double SpecProductCloseProfit {
      get { return specProductCloseProfit_; }
      set {
        specProductCloseProfit_ = value;
      }
    }

    public const int SpecProductPositionProfitByAlgFieldNumber = 37;
    private double specProductPositionProfitByAlg_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double SpecProductPositionProfitByAlg {
      get { return specProductPositionProfitByAlg_; }
      set {
        specProductPositionProfitByAlg_ = value;
      }
    }

    public const int SpecProductExchangeMarginFieldNumber = 38;
    private double specProductExchangeMargin_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double SpecProductExchangeMargin {
      get { return specProductExchangeMargin_; }
      set {
        specProductExchangeMargin_ = value;
      }
    }

    public const int FrozenSwapFieldNumber = 39;
    private double frozenSwap_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double FrozenSwap {
      get { return frozenSwap_; }
      set {
        frozenSwap_ = value;
      }
    }

    public const int RemainSwapFieldNumber = 40;
    private double remainSwap_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double RemainSwap {
      get { return remainSwap_; }
      set {
        remainSwap_ = value;
      }
    }

    /// <summary>
    /// Highest field number in the message; its tag (41 &lt;&lt; 3) | 1 = 329 is the last case
    /// handled in InternalMergeFrom.
    /// </summary>
    public const int PreMortgageFieldNumber = 41;
    private double preMortgage_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double PreMortgage {
      get { return preMortgage_; }
      set {
        preMortgage_ = value;
      }
    }

    /// <summary>
    /// The as-cast yields null for any other type, so the typed overload returns false instead of
    /// throwing.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as FuturesQueryMoneyReply);
    }

    /// <summary>
    /// Compares field by field and returns false at the first difference. The two reference checks
    /// first handle null and self-comparison cheaply.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(FuturesQueryMoneyReply other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // The bitwise comparer compares the raw 64-bit patterns, not ==. So NaN equals a NaN with
      // the same bits, while 0.0 and -0.0 count as different even though 0.0 == -0.0 is true.
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Usable, other.Usable)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Balance, other.Balance)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(PreCredit, other.PreCredit)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(PreDeposit, other.PreDeposit)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(PreBalance, other.PreBalance)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(PreMargin, other.PreMargin)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Deposit, other.Deposit)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Withdraw, other.Withdraw)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(FrozenMargin, other.FrozenMargin)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Frozencash, other.Frozencash)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(FrozenCommission, other.FrozenCommission)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(CurrMargin, other.CurrMargin)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(CashIn, other.CashIn)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Commission, other.Commission)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(CloseProfit, other.CloseProfit)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(PositionProfit, other.PositionProfit)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(WithdrawQuota, other.WithdrawQuota)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Reserve, other.Reserve)) return false;
      // String != is an ordinal, case-sensitive comparison, so two TradeDay values that differ
      // only in letter case make the messages unequal.
      if (TradeDay != other.TradeDay) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Credit, other.Credit)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Mortgage, other.Mortgage)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(ExchangeMargin, other.ExchangeMargin)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(ExchangeDeliveryMargin, other.ExchangeDeliveryMargin)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(ReserveBalance, other.ReserveBalance)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(PreFundMortgageIn, other.PreFundMortgageIn)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(PreFundMortgageOut, other.PreFundMortgageOut)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(FundMortgageIn, other.FundMortgageIn)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(FundMortgageOut, other.FundMortgageOut)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(FundMortgageAvailable, other.FundMortgageAvailable)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(MortgageableFund, other.MortgageableFund)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(SpecProductMargin, other.SpecProductMargin)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(SpecProductFrozenMargin, other.SpecProductFrozenMargin)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(SpecProductCommission, other.SpecProductCommission)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(SpecProductFrozenCommission, other.SpecProductFrozenCommission)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(SpecProductPositionProfit, other.SpecProductPositionProfit)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(SpecProductCloseProfit, other.SpecProductCloseProfit)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(SpecProductPositionProfitByAlg, other.SpecProductPositionProfitByAlg)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(SpecProductExchangeMargin, other.SpecProductExchangeMargin)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(FrozenSwap, other.FrozenSwap)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(RemainSwap, other.RemainSwap)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(PreMortgage, other.PreMortgage)) return false;
      // The static object.Equals returns true when both sets are null, false when only one is, and
      // otherwise defers to the set's own Equals. Two messages that differ only in retained
      // unknown bytes are therefore unequal.
      return Equals(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Starts at 1 and XORs in the hash of each non-default field, using the same bitwise comparer
    /// as Equals, so equal messages always hash alike. XOR ignores order: if two fields swap their
    /// values, the hash stays the same even though Equals tells the messages apart.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      // The != 0D test skips both 0.0 and -0.0, since they compare equal under ==. NaN is not
      // equal to 0D, so a NaN field does add to the hash.
      if (Usable != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Usable);
      if (Balance != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Balance);
      if (PreCredit != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(PreCredit);
      if (PreDeposit != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(PreDeposit);
      if (PreBalance != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(PreBalance);
      if (PreMargin != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(PreMargin);
      if (Deposit != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Deposit);
      if (Withdraw != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Withdraw);
      if (FrozenMargin != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(FrozenMargin);
      if (Frozencash != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Frozencash);
      if (FrozenCommission != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(FrozenCommission);
      if (CurrMargin != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(CurrMargin);
      if (CashIn != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(CashIn);
      if (Commission != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Commission);
      if (CloseProfit != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(CloseProfit);
      if (PositionProfit != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(PositionProfit);
      if (WithdrawQuota != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(WithdrawQuota);
      if (Reserve != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Reserve);
      // Skips the empty string so a default message hashes to 1 plus only its non-default doubles,
      // matching what would go on the wire.
      if (TradeDay.Length != 0) hash ^= TradeDay.GetHashCode();
      if (Credit != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Credit);
      if (Mortgage != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Mortgage);
      if (ExchangeMargin != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(ExchangeMargin);
      if (ExchangeDeliveryMargin != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(ExchangeDeliveryMargin);
      if (ReserveBalance != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(ReserveBalance);
      if (PreFundMortgageIn != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(PreFundMortgageIn);
      if (PreFundMortgageOut != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(PreFundMortgageOut);
      if (FundMortgageIn != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(FundMortgageIn);
      if (FundMortgageOut != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(FundMortgageOut);
      if (FundMortgageAvailable != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(FundMortgageAvailable);
      if (MortgageableFund != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(MortgageableFund);
      if (SpecProductMargin != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(SpecProductMargin);
      if (SpecProductFrozenMargin != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(SpecProductFrozenMargin);
      if (SpecProductCommission != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(SpecProductCommission);
      if (SpecProductFrozenCommission != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(SpecProductFrozenCommission);
      if (SpecProductPositionProfit != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(SpecProductPositionProfit);
      if (SpecProductCloseProfit != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(SpecProductCloseProfit);
      if (SpecProductPositionProfitByAlg != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(SpecProductPositionProfitByAlg);
      if (SpecProductExchangeMargin != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(SpecProductExchangeMargin);
      if (FrozenSwap != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(FrozenSwap);
      if (RemainSwap != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(RemainSwap);
      if (PreMortgage != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(PreMortgage);
      // Included only when present, so a message that has never seen unknown fields hashes the
      // same as one freshly built with the same values.
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    /// <summary>
    /// JsonFormatter builds the text from the descriptor, so it shows field names and values in
    /// JSON form. It is meant for logs and debugging, not for the wire format.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// WriteRawMessage goes back into InternalWriteTo through IBufferMessage, so all byte layout
    /// lives in that one method.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    /// <summary>
    /// Writes fields in ascending field-number order and skips every default, then appends any
    /// unknown fields. Each known double takes its tag bytes plus eight little-endian bytes; any
    /// change here must be matched in CalculateSize.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // A -0.0 also fails this test because it equals 0D, so negative zero is never written and
      // reads back as absent, that is, as +0.0.
      if (Usable != 0D) {
        // WriteRawTag takes the already-encoded tag bytes: 9 is (1 << 3) | 1 for field 1 with
        // fixed 64-bit type. Fields 1 to 15 all fit in one byte, stepping by 8 from 9 up to 121.
        output.WriteRawTag(9);
        output.WriteDouble(Usable);
      }
      if (Balance != 0D) {
        output.WriteRawTag(17);
        output.WriteDouble(Balance);
      }
      if (PreCredit != 0D) {
        output.WriteRawTag(25);
        output.WriteDouble(PreCredit);
      }
      if (PreDeposit != 0D) {
        output.WriteRawTag(33);
        output.WriteDouble(PreDeposit);
      }
      if (PreBalance != 0D) {
        output.WriteRawTag(41);
        output.WriteDouble(PreBalance);
      }
      if (PreMargin != 0D) {
        output.WriteRawTag(49);
        output.WriteDouble(PreMargin);
      }
      if (Deposit != 0D) {
        output.WriteRawTag(57);
        output.WriteDouble(Deposit);
      }
      if (Withdraw != 0D) {
        output.WriteRawTag(65);
        output.WriteDouble(Withdraw);
      }
      if (FrozenMargin != 0D) {
        output.WriteRawTag(73);
        output.WriteDouble(FrozenMargin);
      }
      if (Frozencash != 0D) {
        output.WriteRawTag(81);
        output.WriteDouble(Frozencash);
      }
      if (FrozenCommission != 0D) {
        output.WriteRawTag(89);
        output.WriteDouble(FrozenCommission);
      }
      if (CurrMargin != 0D) {
        output.WriteRawTag(97);
        output.WriteDouble(CurrMargin);
      }
      if (CashIn != 0D) {
        output.WriteRawTag(105);
        output.WriteDouble(CashIn);
      }
      if (Commission != 0D) {
        output.WriteRawTag(113);
        output.WriteDouble(Commission);
      }
      if (CloseProfit != 0D) {
        output.WriteRawTag(121);
        output.WriteDouble(CloseProfit);
      }
      if (PositionProfit != 0D) {
        // Varint of 129: the low seven bits are 1, marked with the continuation bit (1 + 128 =
        // 129), and the remaining 129 >> 7 = 1 follows, giving the two bytes 129, 1.
        output.WriteRawTag(129, 1);
        output.WriteDouble(PositionProfit);
      }
      if (WithdrawQuota != 0D) {
        output.WriteRawTag(137, 1);
        output.WriteDouble(WithdrawQuota);
      }
      if (Reserve != 0D) {
        output.WriteRawTag(145, 1);
        output.WriteDouble(Reserve);
      }
      if (TradeDay.Length != 0) {
        // Tag 154 encodes as 154, 1 (low seven bits 26 plus the continuation bit, then 154 >> 7 =
        // 1). WriteString then writes a varint byte length followed by the UTF-8 bytes.
        output.WriteRawTag(154, 1);
        output.WriteString(TradeDay);
      }
      if (Credit != 0D) {
        output.WriteRawTag(161, 1);
        output.WriteDouble(Credit);
      }
      if (Mortgage != 0D) {
        output.WriteRawTag(169, 1);
        output.WriteDouble(Mortgage);
      }
      if (ExchangeMargin != 0D) {
        output.WriteRawTag(177, 1);
        output.WriteDouble(ExchangeMargin);
      }
      if (ExchangeDeliveryMargin != 0D) {
        output.WriteRawTag(185, 1);
        output.WriteDouble(ExchangeDeliveryMargin);
      }
      if (ReserveBalance != 0D) {
        output.WriteRawTag(193, 1);
        output.WriteDouble(ReserveBalance);
      }
      if (PreFundMortgageIn != 0D) {
        output.WriteRawTag(201, 1);
        output.WriteDouble(PreFundMortgageIn);
      }
      if (PreFundMortgageOut != 0D) {
        output.WriteRawTag(209, 1);
        output.WriteDouble(PreFundMortgageOut);
      }
      if (FundMortgageIn != 0D) {
        output.WriteRawTag(217, 1);
        output.WriteDouble(FundMortgageIn);
      }
      if (FundMortgageOut != 0D) {
        output.WriteRawTag(225, 1);
        output.WriteDouble(FundMortgageOut);
      }
      if (FundMortgageAvailable != 0D) {
        output.WriteRawTag(233, 1);
        output.WriteDouble(FundMortgageAvailable);
      }
      if (MortgageableFund != 0D) {
        output.WriteRawTag(241, 1);
        output.WriteDouble(MortgageableFund);
      }
      if (SpecProductMargin != 0D) {
        output.WriteRawTag(249, 1);
        output.WriteDouble(SpecProductMargin);
      }
      if (SpecProductFrozenMargin != 0D) {
        // Tag 257 splits into low seven bits 1 with the continuation bit, giving 129, and 257 >> 7
        // = 2, so the bytes are 129, 2. This is why the second byte steps from 1 to 2 here.
        output.WriteRawTag(129, 2);
        output.WriteDouble(SpecProductFrozenMargin);
      }
      if (SpecProductCommission != 0D) {
        output.WriteRawTag(137, 2);
        output.WriteDouble(SpecProductCommission);
      }
      if (SpecProductFrozenCommission != 0D) {
        output.WriteRawTag(145, 2);
        output.WriteDouble(SpecProductFrozenCommission);
      }
      if (SpecProductPositionProfit != 0D) {
        output.WriteRawTag(153, 2);
        output.WriteDouble(SpecProductPositionProfit);
      }
      if (SpecProductCloseProfit != 0D) {
        output.WriteRawTag(161, 2);
        output.WriteDouble(SpecProductCloseProfit);
      }
      if (SpecProductPositionProfitByAlg != 0D) {
        output.WriteRawTag(169, 2);
        output.WriteDouble(SpecProductPositionProfitByAlg);
      }
      if (SpecProductExchangeMargin != 0D) {
        output.WriteRawTag(177, 2);
        output.WriteDouble(SpecProductExchangeMargin);
      }
      if (FrozenSwap != 0D) {
        output.WriteRawTag(185, 2);
        output.WriteDouble(FrozenSwap);
      }
      if (RemainSwap != 0D) {
        output.WriteRawTag(193, 2);
        output.WriteDouble(RemainSwap);
      }
      if (PreMortgage != 0D) {
        // Tag 329 gives low seven bits 73, plus 128 = 201, then 329 >> 7 = 2.
        output.WriteRawTag(201, 2);
        output.WriteDouble(PreMortgage);
      }
      // Unknown fields go out after all known ones, in the form they were read, so a reply passed
      // through this type keeps fields it does not understand.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    /// <summary>
    /// Must return exactly the number of bytes InternalWriteTo produces, because writers use it to
    /// size buffers and length prefixes. Example: Usable = 1.5 and TradeDay = "abcdefgh" give (1 +
    /// 8) + (2 + 1 + 8) = 20 bytes; every other field is 0 and adds nothing.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (Usable != 0D) {
        // One tag byte for fields 1 to 15, plus the fixed eight bytes of the double, whatever its
        // value.
        size += 1 + 8;
      }
      if (Balance != 0D) {
        size += 1 + 8;
      }
      if (PreCredit != 0D) {
        size += 1 + 8;
      }
      if (PreDeposit != 0D) {
        size += 1 + 8;
      }
      if (PreBalance != 0D) {
        size += 1 + 8;
      }
      if (PreMargin != 0D) {
        size += 1 + 8;
      }
      if (Deposit != 0D) {
        size += 1 + 8;
      }
      if (Withdraw != 0D) {
        size += 1 + 8;
      }
      if (FrozenMargin != 0D) {
        size += 1 + 8;
      }
      if (Frozencash != 0D) {
        size += 1 + 8;
      }
      if (FrozenCommission != 0D) {
        size += 1 + 8;
      }
      if (CurrMargin != 0D) {
        size += 1 + 8;
      }
      if (CashIn != 0D) {
        size += 1 + 8;
      }
      if (Commission != 0D) {
        size += 1 + 8;
      }
      if (CloseProfit != 0D) {
        size += 1 + 8;
      }
      if (PositionProfit != 0D) {
        // Two tag bytes, since every tag from field 16 up is between 128 and 16383.
        size += 2 + 8;
      }
      if (WithdrawQuota != 0D) {
        size += 2 + 8;
      }
      if (Reserve != 0D) {
        size += 2 + 8;
      }
      if (TradeDay.Length != 0) {
        // ComputeStringSize counts both the varint length prefix and the UTF-8 byte count.
        // Non-ASCII characters therefore take more than one byte each, so the string's character
        // count cannot stand in for its size.
        size += 2 + pb::CodedOutputStream.ComputeStringSize(TradeDay);
      }
      if (Credit != 0D) {
        size += 2 + 8;
      }
      if (Mortgage != 0D) {
        size += 2 + 8;
      }
      if (ExchangeMargin != 0D) {
        size += 2 + 8;
      }
      if (ExchangeDeliveryMargin != 0D) {
        size += 2 + 8;
      }
      if (ReserveBalance != 0D) {
        size += 2 + 8;
      }
      if (PreFundMortgageIn != 0D) {
        size += 2 + 8;
      }
      if (PreFundMortgageOut != 0D) {
        size += 2 + 8;
      }
      if (FundMortgageIn != 0D) {
        size += 2 + 8;
      }
      if (FundMortgageOut != 0D) {
        size += 2 + 8;
      }
      if (FundMortgageAvailable != 0D) {
        size += 2 + 8;
      }
      if (MortgageableFund != 0D) {
        size += 2 + 8;
      }
      if (SpecProductMargin != 0D) {
        size += 2 + 8;
      }
      if (SpecProductFrozenMargin != 0D) {
        size += 2 + 8;
      }
      if (SpecProductCommission != 0D) {
        size += 2 + 8;
      }
      if (SpecProductFrozenCommission != 0D) {
        size += 2 + 8;
      }
      if (SpecProductPositionProfit != 0D) {
        size += 2 + 8;
      }
      if (SpecProductCloseProfit != 0D) {
        size += 2 + 8;
      }
      if (SpecProductPositionProfitByAlg != 0D) {
        size += 2 + 8;
      }
      if (SpecProductExchangeMargin != 0D) {
        size += 2 + 8;
      }
      if (FrozenSwap != 0D) {
        size += 2 + 8;
      }
      if (RemainSwap != 0D) {
        size += 2 + 8;
      }
      if (PreMortgage != 0D) {
        size += 2 + 8;
      }
      // Adds the bytes the unknown set will emit, matching the final step of InternalWriteTo.
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// Overwrites only the fields where other holds a non-default value; zeros and an empty
    /// TradeDay in other never clear this message. Example: if this has Balance 100 and other has
    /// Balance 0, Balance stays 100; if other has Balance 50, it becomes 50.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(FuturesQueryMoneyReply other) {
      // A null source is a no-op rather than an error.
      if (other == null) {
        return;
      }
      if (other.Usable != 0D) {
        Usable = other.Usable;
      }
      if (other.Balance != 0D) {
        Balance = other.Balance;
      }
      if (other.PreCredit != 0D) {
        PreCredit = other.PreCredit;
      }
      if (other.PreDeposit != 0D) {
        PreDeposit = other.PreDeposit;
      }
      if (other.PreBalance != 0D) {
        PreBalance = other.PreBalance;
      }
      if (other.PreMargin != 0D) {
        PreMargin = other.PreMargin;
      }
      if (other.Deposit != 0D) {
        Deposit = other.Deposit;
      }
      if (other.Withdraw != 0D) {
        Withdraw = other.Withdraw;
      }
      if (other.FrozenMargin != 0D) {
        FrozenMargin = other.FrozenMargin;
      }
      if (other.Frozencash != 0D) {
        Frozencash = other.Frozencash;
      }
      if (other.FrozenCommission != 0D) {
        FrozenCommission = other.FrozenCommission;
      }
      if (other.CurrMargin != 0D) {
        CurrMargin = other.CurrMargin;
      }
      if (other.CashIn != 0D) {
        CashIn = other.CashIn;
      }
      if (other.Commission != 0D) {
        Commission = other.Commission;
      }
      if (other.CloseProfit != 0D) {
        CloseProfit = other.CloseProfit;
      }
      if (other.PositionProfit != 0D) {
        PositionProfit = other.PositionProfit;
      }
      if (other.WithdrawQuota != 0D) {
        WithdrawQuota = other.WithdrawQuota;
      }
      if (other.Reserve != 0D) {
        Reserve = other.Reserve;
      }
      // Assigns through the setter, which cannot throw here because other's TradeDay is never
      // null.
      if (other.TradeDay.Length != 0) {
        TradeDay = other.TradeDay;
      }
      if (other.Credit != 0D) {
        Credit = other.Credit;
      }
      if (other.Mortgage != 0D) {
        Mortgage = other.Mortgage;
      }
      if (other.ExchangeMargin != 0D) {
        ExchangeMargin = other.ExchangeMargin;
      }
      if (other.ExchangeDeliveryMargin != 0D) {
        ExchangeDeliveryMargin = other.ExchangeDeliveryMargin;
      }
      if (other.ReserveBalance != 0D) {
        ReserveBalance = other.ReserveBalance;
      }
      if (other.PreFundMortgageIn != 0D) {
        PreFundMortgageIn = other.PreFundMortgageIn;
      }
      if (other.PreFundMortgageOut != 0D) {
        PreFundMortgageOut = other.PreFundMortgageOut;
      }
      if (other.FundMortgageIn != 0D) {
        FundMortgageIn = other.FundMortgageIn;
      }
      if (other.FundMortgageOut != 0D) {
        FundMortgageOut = other.FundMortgageOut;
      }
      if (other.FundMortgageAvailable != 0D) {
        FundMortgageAvailable = other.FundMortgageAvailable;
      }
      if (other.MortgageableFund != 0D) {
        MortgageableFund = other.MortgageableFund;
      }
      if (other.SpecProductMargin != 0D) {
        SpecProductMargin = other.SpecProductMargin;
      }
      if (other.SpecProductFrozenMargin != 0D) {
        SpecProductFrozenMargin = other.SpecProductFrozenMargin;
      }
      if (other.SpecProductCommission != 0D) {
        SpecProductCommission = other.SpecProductCommission;
      }
      if (other.SpecProductFrozenCommission != 0D) {
        SpecProductFrozenCommission = other.SpecProductFrozenCommission;
      }
      if (other.SpecProductPositionProfit != 0D) {
        SpecProductPositionProfit = other.SpecProductPositionProfit;
      }
      if (other.SpecProductCloseProfit != 0D) {
        SpecProductCloseProfit = other.SpecProductCloseProfit;
      }
      if (other.SpecProductPositionProfitByAlg != 0D) {
        SpecProductPositionProfitByAlg = other.SpecProductPositionProfitByAlg;
      }
      if (other.SpecProductExchangeMargin != 0D) {
        SpecProductExchangeMargin = other.SpecProductExchangeMargin;
      }
      if (other.FrozenSwap != 0D) {
        FrozenSwap = other.FrozenSwap;
      }
      if (other.RemainSwap != 0D) {
        RemainSwap = other.RemainSwap;
      }
      if (other.PreMortgage != 0D) {
        PreMortgage = other.PreMortgage;
      }
      // Combines both unknown sets; the result is assigned back because the helper may return a
      // new set when this message had none.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// ReadRawMessage calls InternalMergeFrom through IBufferMessage. Fields already set on this
    /// instance are kept unless the input carries a new value for them.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    /// <summary>
    /// Reads tags until ReadTag returns 0, which signals end of input. Fields may arrive in any
    /// order, and a field seen twice keeps its last value, since each case just assigns. Values
    /// decoded as 0 are still assigned, so explicit zeros on the wire do overwrite.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          // Any tag without a case lands here, including a known field number sent with a
          // different wire type; for example, field 1 as a varint has tag 8 and is kept as an
          // unknown field rather than read as Usable.
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          // Tag 9 is field 1 with fixed 64-bit type; ReadDouble consumes exactly eight
          // little-endian bytes.
          case 9: {
            Usable = input.ReadDouble();
            break;
          }
          case 17: {
            Balance = input.ReadDouble();
            break;
          }
          case 25: {
            PreCredit = input.ReadDouble();
            break;
          }
          case 33: {
            PreDeposit = input.ReadDouble();
            break;
          }
          case 41: {
            PreBalance = input.ReadDouble();
            break;
          }
          case 49: {
            PreMargin = input.ReadDouble();
            break;
          }
          case 57: {
            Deposit = input.ReadDouble();
            break;
          }
          case 65: {
            Withdraw = input.ReadDouble();
            break;
          }
          case 73: {
            FrozenMargin = input.ReadDouble();
            break;
          }
          case 81: {
            Frozencash = input.ReadDouble();
            break;
          }
          case 89: {
            FrozenCommission = input.ReadDouble();
            break;
          }
          case 97: {
            CurrMargin = input.ReadDouble();
            break;
          }
          case 105: {
            CashIn = input.ReadDouble();
            break;
          }
          case 113: {
            Commission = input.ReadDouble();
            break;
          }
          case 121: {
            CloseProfit = input.ReadDouble();
            break;
          }
          // The switch tests the decoded tag value, so 129 here corresponds to the two bytes 129,
          // 1 that InternalWriteTo writes for field 16.
          case 129: {
            PositionProfit = input.ReadDouble();
            break;
          }
          case 137: {
            WithdrawQuota = input.ReadDouble();
            break;
          }
          case 145: {
            Reserve = input.ReadDouble();
            break;
          }
          // ReadString reads a varint length and then that many UTF-8 bytes. The result is never
          // null, so the setter's null check always passes here.
          case 154: {
            TradeDay = input.ReadString();
            break;
          }
          case 161: {
            Credit = input.ReadDouble();
            break;
          }
          case 169: {
            Mortgage = input.ReadDouble();
            break;
          }
          case 177: {
            ExchangeMargin = input.ReadDouble();
            break;
          }
          case 185: {
            ExchangeDeliveryMargin = input.ReadDouble();
            break;
          }
          case 193: {
            ReserveBalance = input.ReadDouble();
            break;
          }
          case 201: {
            PreFundMortgageIn = input.ReadDouble();
            break;
          }
          case 209: {
            PreFundMortgageOut = input.ReadDouble();
            break;
          }
          case 217: {
            FundMortgageIn = input.ReadDouble();
            break;
          }
          case 225: {
            FundMortgageOut = input.ReadDouble();
            break;
          }
          case 233: {
            FundMortgageAvailable = input.ReadDouble();
            break;
          }
          case 241: {
            MortgageableFund = input.ReadDouble();
            break;
          }
          case 249: {
            SpecProductMargin = input.ReadDouble();
            break;
          }
          // Decoded tag 257 corresponds to the bytes 129, 2 written for field 32.
          case 257: {
            SpecProductFrozenMargin = input.ReadDouble();
            break;
          }
          case 265: {
            SpecProductCommission = input.ReadDouble();
            break;
          }
          case 273: {
            SpecProductFrozenCommission = input.ReadDouble();
            break;
          }
          case 281: {
            SpecProductPositionProfit = input.ReadDouble();
            break;
          }
          case 289: {
            SpecProductCloseProfit = input.ReadDouble();
            break;
          }
          case 297: {
            SpecProductPositionProfitByAlg = input.ReadDouble();
            break;
          }
          case 305: {
            SpecProductExchangeMargin = input.ReadDouble();
            break;
          }
          case 313: {
            FrozenSwap = input.ReadDouble();
            break;
          }
          case 321: {
            RemainSwap = input.ReadDouble();
            break;
          }
          // Field 41, the last known field; any higher field number falls to the default case and
          // is kept among the unknown fields.
          case 329: {
            PreMortgage = input.ReadDouble();
            break;
          }
        }
      }
    }
  }

  #endregion

}

#endregion Designer generated code
