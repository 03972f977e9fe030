/*
 * Chooses which legal text a data request asks for.
 */
namespace SelroTia.Http.Request
{
    internal enum OtherGetDataType
    {
        FundSettlementLaw = 1,
        SpecifiedCommericalTransactionLaw = 2
    }
}
