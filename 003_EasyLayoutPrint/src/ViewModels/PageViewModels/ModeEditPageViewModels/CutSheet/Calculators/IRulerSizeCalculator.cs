/*
 * Works out the ruler lengths and the sheet columns of the edit page's current preview order.
 */
namespace EasyLayoutPrint.ViewModels.PageViewModels.ModeEditPageViewModels.CutSheet.Calculators
{
    interface IRulerSizeCalculator
    {
        double CalcRulerWidth();

        double CalcRulerHeight();

        int CalcPhysicalPageColumnCount();

        int CalcPhysicalPageRowCount();
    }
}
