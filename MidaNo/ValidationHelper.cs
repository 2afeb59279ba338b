/*
 * Declares two internal contracts: one for validating its own data, and one for filling itself
 * from an object.
 */
using NormeTec;

namespace MidaNo
{
    internal interface IValidation
    {
        bool validateData();
    }

    internal interface IFillData
    {
        void fillData(object data);
    }
}
