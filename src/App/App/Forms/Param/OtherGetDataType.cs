namespace SelroTia.Http.Response
{
    internal enum OtherGetDataType
    {
        FundSettlementLaw = 1,
        SpecifiedCommericalTransactionLaw = 2
    }
}
