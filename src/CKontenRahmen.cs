/*
 * Holds the accounting settings for a data export: default bank and revenue account numbers as
 * strings in two parallel sets (plain and SKR04-suffixed), integer lower and upper bounds for
 * debtor and creditor account ranges, several on/off flags, a revenue-account source choice, and
 * one integer per initial letter A to Z plus a special-character slot for debtor accounts. A
 * shared object is reached through Instance, while the public constructor still allows separate
 * objects. Both lists are created on first read and carry editor attributes so a property grid can
 * edit them as collections. Every property stores and returns its value unchanged, with no
 * validation or change notification.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace DatevSchnittstelle
{
    [Serializable()]

    public class CKontenRahmen : IDisposable
    {

        public enum erloeskontenSource
        {
            FromProducts,
            FromConfig
        }
        /// <summary>
        /// Never initialised, so it starts as FromProducts, the first enum member with value 0,
        /// until ErlöskontenQuelle is set.
        /// </summary>
        erloeskontenSource erlöskontenQuelle;


        public CKontenRahmen()
        {

        }

        /// <summary>
        /// Being static, this reference belongs to no instance's serialized state, so an object
        /// restored by deserialization is not what Instance returns.
        /// </summary>
        private static CKontenRahmen _instance;
        public static CKontenRahmen Instance
        {
            get
            {
                // The first read creates the object and later reads return that same one; there is
                // no setter, so the shared object cannot be swapped out through this property.
                if (_instance == null)
                {
                    _instance = new CKontenRahmen();
                }
                return _instance;
            }
        }
        /// <summary>
        /// CollectionEditor as the UITypeEditor lets a property grid add, remove and edit mapper
        /// entries in a dialog.
        /// </summary>
        [Editor(typeof(System.ComponentModel.Design.CollectionEditor),
    typeof(System.Drawing.Design.UITypeEditor))]
        public BindingList<CustomAccountingMapper> ErloesKontenMapper
        {
            get
            {
                // The getter never returns null: if the setter stores null, the next read creates
                // and keeps a fresh empty list, dropping nothing but the null.
                if (_erloesKontenMapper == null) _erloesKontenMapper = new BindingList<CustomAccountingMapper>();

                return _erloesKontenMapper;
            }
            set { _erloesKontenMapper = value; }
        }

        private BindingList<CustomAccountingMapper> _erloesKontenMapper;

        /// <summary>
        /// Has no initializer, so KassenKonto reads null until assigned, unlike Bankkonto, which
        /// starts at "1200".
        /// </summary>
        private string _KassenKonto;

        /// <summary>
        /// A plain flag, false by default; nothing in this class reads it.
        /// </summary>
        private bool _PropertyName;
        private bool _NutzeKontenrahmenErlöskonten;
        private bool _NutzeDebitorenSammelkonten;

        public bool PropertyName
        {
            get
            {
                return _PropertyName;
            }
            set
            {
                _PropertyName = value;
            }
        }

        [Editor(typeof(System.ComponentModel.Design.CollectionEditor),
            typeof(System.Drawing.Design.UITypeEditor))]
        public BindingList<CKontonummernOposListe> KontonummernOpos
        {
            get
            {
                // Same lazy creation as ErloesKontenMapper: reading after a null assignment yields
                // a new empty list.
                if (_KontonummernOpos == null) _KontonummernOpos = new BindingList<CKontonummernOposListe>();

                return _KontonummernOpos;
            }
            set { _KontonummernOpos = value; }
        }

        private BindingList<CKontonummernOposListe> _KontonummernOpos;

        /// <summary>
        /// Each plain default has an SKR04 counterpart with the same role, e.g. ErloesKonto19 is
        /// "8400" while ErloesKonto19SKR04 is "4400", and Bankkonto "1200" pairs with
        /// BankkontoSKR04 "1800"; nothing here chooses a set, so callers must read the one that
        /// matches their chart.
        /// </summary>
        private string _Bankkonto = "1200";
        private string _ErloesKonto19 = "8400";
        private string _ErloesKonto7 = "8300";
        private string _ErloesKonto0 = "8100";
        private string _ErloesKontoEG = "8125";
        private string _BankkontoSKR04 = "1800";
        private string _ErloesKonto19SKR04 = "4400";
        private string _ErloesKonto7SKR04 = "4300";
        private string _ErloesKonto0SKR04 = "4100";
        private string _ErloesKontoEGSKR04 = "4125";
        /// <summary>
        /// All range bounds start at 0, so every range is 0 to 0 until configured; the setters do
        /// not check that a lower bound stays at or below its upper bound.
        /// </summary>
        private int _DebitorenKontenUntergrenzeUnternehmensIntern = 0;
        private int _DebitorenKontenObergrenzeUnternehmensIntern = 0;
        private int _DebitorenKontenUntergrenze = 0;
        private int _DebitorenKontenObergrenze = 0;
        private int _KreditorenKontenUntergrenze = 0;
        private int _KreditorenKontenObergrenze = 0;
        public string Bankkonto { get => _Bankkonto; set => _Bankkonto = value; }
        public string KassenKonto { get => _KassenKonto; set => _KassenKonto = value; }
        public string ErloesKonto19 { get => _ErloesKonto19; set => _ErloesKonto19 = value; }
        public string ErloesKonto7 { get => _ErloesKonto7; set => _ErloesKonto7 = value; }
        public string ErloesKonto0 { get => _ErloesKonto0; set => _ErloesKonto0 = value; }
        public string ErloesKontoEG { get => _ErloesKontoEG; set => _ErloesKontoEG = value; }
        public string BankkontoSKR04 { get => _BankkontoSKR04; set => _BankkontoSKR04 = value; }
        public string ErloesKonto19SKR04 { get => _ErloesKonto19SKR04; set => _ErloesKonto19SKR04 = value; }
        public string ErloesKonto7SKR04 { get => _ErloesKonto7SKR04; set => _ErloesKonto7SKR04 = value; }
        public string ErloesKonto0SKR04 { get => _ErloesKonto0SKR04; set => _ErloesKonto0SKR04 = value; }
        public string ErloesKontoEGSKR04 { get => _ErloesKontoEGSKR04; set => _ErloesKontoEGSKR04 = value; }
        public int DebitorenKontenUntergrenzeUnternehmensIntern { get => _DebitorenKontenUntergrenzeUnternehmensIntern; set => _DebitorenKontenUntergrenzeUnternehmensIntern = value; }
        public int DebitorenKontenObergrenzeUnternehmensIntern { get => _DebitorenKontenObergrenzeUnternehmensIntern; set => _DebitorenKontenObergrenzeUnternehmensIntern = value; }
        /// <summary>
        /// The source choice and the nutzeKontenrahmenErlöskonten flag are stored independently;
        /// this class does not keep them consistent with each other.
        /// </summary>
        public erloeskontenSource ErlöskontenQuelle { get => erlöskontenQuelle; set => erlöskontenQuelle = value; }
        public bool nutzeKontenrahmenErlöskonten { get => _NutzeKontenrahmenErlöskonten; set => _NutzeKontenrahmenErlöskonten = value; }
        public int DebitorenKontenUntergrenze { get => _DebitorenKontenUntergrenze; set => _DebitorenKontenUntergrenze = value; }
        public int DebitorenKontenObergrenze { get => _DebitorenKontenObergrenze; set => _DebitorenKontenObergrenze = value; }
        public int KreditorenKontenUntergrenze { get => _KreditorenKontenUntergrenze; set => _KreditorenKontenUntergrenze = value; }
        public int KreditorenKontenObergrenze { get => _KreditorenKontenObergrenze; set => _KreditorenKontenObergrenze = value; }


        private bool _NutzeAutomatischesDebitorenSetzen; // automatisches Setzen der Debitorennummer bei Innergemeinschaftlicher Rechnung
        public bool nutzeAutomatischesDebitorenSetzen { get => _NutzeAutomatischesDebitorenSetzen; set => _NutzeAutomatischesDebitorenSetzen = value; }
        /// <summary>
        /// False by default; like the other flags it only holds the setting for code that reads it.
        /// </summary>
        private bool _USTIdAufnahmePflichtBeiInnergemeinschaftlichenAdressen;
        public bool USTIdAufnahmePflichtBeiInnergemeinschaftlichenAdressen { get => _USTIdAufnahmePflichtBeiInnergemeinschaftlichenAdressen; set => _USTIdAufnahmePflichtBeiInnergemeinschaftlichenAdressen = value; }


        // Buchstabenkonten für Debitoren
        private int _Sonderzeichen_Debitoren;
        /// <summary>
        /// These backing fields are declared from Z down to A while the properties run from A to Z;
        /// the order has no effect since each property touches only its own field, and every slot
        /// starts at 0.
        /// </summary>
        private int _Z_Debitoren;
        private int _Y_Debitoren;
        private int _X_Debitoren;
        private int _W_Debitoren;
        private int _V_Debitoren;
        private int _U_Debitoren;
        private int _T_Debitoren;
        private int _S_Debitoren;
        private int _R_Debitoren;
        private int _Q_Debitoren;
        private int _P_Debitoren;
        private int _O_Debitoren;
        private int _N_Debitoren;
        private int _M_Debitoren;
        private int _L_Debitoren;
        private int _K_Debitoren;
        private int _J_Debitoren;
        private int _I_Debitoren;
        private int _H_Debitoren;
        private int _G_Debitoren;
        private int _F_Debitoren;
        private int _E_Debitoren;
        private int _D_Debitoren;
        private int _C_Debitoren;
        private int _B_Debitoren;
        private int _A_Debitoren;
        /// <summary>
        /// The Category attribute groups all 27 letter properties under "Debitorenkonten" in a
        /// property grid, keeping them apart from the uncategorised settings.
        /// </summary>
        [Category("Debitorenkonten")]

        public int A_Debitoren { get => _A_Debitoren; set => _A_Debitoren = value; }
        [Category("Debitorenkonten")]

        public int B_Debitoren { get => _B_Debitoren; set => _B_Debitoren = value; }
        [Category("Debitorenkonten")]

        public int C_Debitoren { get => _C_Debitoren; set => _C_Debitoren = value; }
        [Category("Debitorenkonten")]

        public int D_Debitoren { get => _D_Debitoren; set => _D_Debitoren = value; }
        [Category("Debitorenkonten")]

        public int E_Debitoren { get => _E_Debitoren; set => _E_Debitoren = value; }
        [Category("Debitorenkonten")]

        public int F_Debitoren { get => _F_Debitoren; set => _F_Debitoren = value; }
        [Category("Debitorenkonten")]

        public int G_Debitoren { get => _G_Debitoren; set => _G_Debitoren = value; }
        [Category("Debitorenkonten")]

        public int H_Debitoren { get => _H_Debitoren; set => _H_Debitoren = value; }
        [Category("Debitorenkonten")]

        public int I_Debitoren { get => _I_Debitoren; set => _I_Debitoren = value; }
        [Category("Debitorenkonten")]

        public int J_Debitoren { get => _J_Debitoren; set => _J_Debitoren = value; }
        [Category("Debitorenkonten")]

        public int K_Debitoren { get => _K_Debitoren; set => _K_Debitoren = value; }
        [Category("Debitorenkonten")]

        public int L_Debitoren { get => _L_Debitoren; set => _L_Debitoren = value; }
        [Category("Debitorenkonten")]

        public int M_Debitoren { get => _M_Debitoren; set => _M_Debitoren = value; }
        [Category("Debitorenkonten")]

        public int N_Debitoren { get => _N_Debitoren; set => _N_Debitoren = value; }
        [Category("Debitorenkonten")]

        public int O_Debitoren { get => _O_Debitoren; set => _O_Debitoren = value; }
        [Category("Debitorenkonten")]

        public int P_Debitoren { get => _P_Debitoren; set => _P_Debitoren = value; }
        [Category("Debitorenkonten")]

        public int Q_Debitoren { get => _Q_Debitoren; set => _Q_Debitoren = value; }
        [Category("Debitorenkonten")]

        public int R_Debitoren { get => _R_Debitoren; set => _R_Debitoren = value; }
        [Category("Debitorenkonten")]

        public int S_Debitoren { get => _S_Debitoren; set => _S_Debitoren = value; }
        [Category("Debitorenkonten")]

        public int T_Debitoren { get => _T_Debitoren; set => _T_Debitoren = value; }
        [Category("Debitorenkonten")]

        public int U_Debitoren { get => _U_Debitoren; set => _U_Debitoren = value; }
        [Category("Debitorenkonten")]

        public int V_Debitoren { get => _V_Debitoren; set => _V_Debitoren = value; }
        [Category("Debitorenkonten")]

        public int W_Debitoren { get => _W_Debitoren; set => _W_Debitoren = value; }
        [Category("Debitorenkonten")]

        public int X_Debitoren { get => _X_Debitoren; set => _X_Debitoren = value; }
        [Category("Debitorenkonten")]

        public int Y_Debitoren { get => _Y_Debitoren; set => _Y_Debitoren = value; }
        [Category("Debitorenkonten")]

        public int Z_Debitoren { get => _Z_Debitoren; set => _Z_Debitoren = value; }
        [Category("Debitorenkonten")]

        public int Sonderzeichen_Debitoren { get => _Sonderzeichen_Debitoren; set => _Sonderzeichen_Debitoren = value; }
        /// <summary>
        /// Backed by the field declared near the top with the other flags; false until set.
        /// </summary>
        public bool nutzeDebitorenSammelkonten { get => _NutzeDebitorenSammelkonten; set => _NutzeDebitorenSammelkonten = value; }

        /// <summary>
        /// Implements IDisposable only so the object fits using blocks and disposal patterns;
        /// nothing is released, and the shared Instance stays fully usable after a call.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
