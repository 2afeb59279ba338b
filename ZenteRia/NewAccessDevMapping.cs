using System;
using System.Windows.Forms;
using ZenteRia.Config;

namespace ZenteRia
{
    /// <summary>
    /// 事件上报映射: the door numbers under which the newer controllers' doors are reported to the
    /// outside platform (AppConfig.AccessDevA..D, S, S6; a door keeps its own number while its
    /// value is the default).
    /// </summary>
    public class NewAccessDevMapping : SimpleDialog
    {
        public NewAccessDevMapping() : base("事件上报映射")
        {
            AppConfig config = AppConfig.Instance;
            NumericUpDown a = door("门1 (A门)", config.AccessDevA), b = door("门2 (B门)", config.AccessDevB),
                c = door("门3 (C门)", config.AccessDevC), d = door("门4 (D门)", config.AccessDevD),
                s = door("门5", config.AccessDevS), s6 = door("门6/11", config.AccessDevS6);
            addButtons("保存", (o, e) =>
            {
                config.AccessDevA = (int)a.Value;
                config.AccessDevB = (int)b.Value;
                config.AccessDevC = (int)c.Value;
                config.AccessDevD = (int)d.Value;
                config.AccessDevS = (int)s.Value;
                config.AccessDevS6 = (int)s6.Value;
                Close();
            });
        }

        private NumericUpDown door(string label, int value)
        {
            return addRow(label, new NumericUpDown { Maximum = 255, Value = value });
        }
    }
}
