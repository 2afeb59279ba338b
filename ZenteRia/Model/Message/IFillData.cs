/*
 * Defines one method that fills an implementing object from untyped data.
 */
namespace ZenteRia.Model.Message
{
    interface IFillData
    {
        void fillData(object data);
    }
}
