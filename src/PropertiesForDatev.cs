/*
 * Holds the settings for a DATEV booking export as one serializable object. Booleans, strings,
 * numbers, a date and nested enums each sit behind a plain property that reads or writes its
 * backing field without checks. Instance creates a shared object lazily on first read, but the
 * public constructor also lets callers build separate copies. Defaults come only from field
 * initializers. Fields without one start at their type's zero value, so every enum setting starts
 * at its first member.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DatevSchnittstelle
{
    /// <summary>
    /// [Serializable] makes every instance field, private ones included, part of runtime
    /// serialization. The static _instance is not serialized, so deserializing gives a separate
    /// object that Instance does not return.
    /// </summary>
    [Serializable]
    public class PropertiesForDatev :  IDisposable
    {
        #region KonfigurationsSchlüssel
       
        /// <summary>
        /// These four flags and the one below have no initializer, so each starts false until it is
        /// set through its property.
        /// </summary>
        bool nutzeIndividualDebitorenKontoFallsVorhanden;
        bool checkVATValueErloesKontoInExtrakosten;
        bool nutzeBelegFeld2FuerGutschriftsnummer;
        bool eliminiereREMarker;
       
        bool nutzeDebitorenErzeugungOnDemand;

        #endregion
        #region Attributes und Eigenschaften


        public bool CheckVATValueErloesKontoInExtrakosten { get => checkVATValueErloesKontoInExtrakosten; set => checkVATValueErloesKontoInExtrakosten = value; }

        /// <summary>
        /// _BWLDefinitionKontenrahmen has no initializer, so it starts at keiner, the member with
        /// value 0.
        /// </summary>
        public enum KontenRahmenDeutschland
        {
            keiner,
            SKR03,
            SKR04
        }

        public enum rechnungsdatumModus
        {
            nutzeDatumDokumentenErstellung,
            nutzeDatumAusfuehrungstermin
        }

        /// <summary>
        /// Its backing field has no initializer, so this rule starts as AbbruchExport, value 0.
        /// </summary>
        public enum fehlendeDebitorenNummer
        {
            AbbruchExport,
            StandardNummerVerwenden
        }

        /// <summary>
        /// belegfeld2 starts at EnddatumDerLeistungsperiodeMonat, value 0. Reordering the members
        /// changes that default and changes which member a stored number maps to.
        /// </summary>
        public enum belgfeld2Belegung
        {
            EnddatumDerLeistungsperiodeMonat,
            KursdatumAnfang,
            KursdatumEnde,
            Belegdatum,
            BelegdatumNachKursbeginnDatumDesKursesVorKursbeginn,
            Faelligkeitstermin,
            KeinBelegfeld2,
            Kundennummer

        }

        /// <summary>
        /// _Festschreibeinformation and _Formatversion both start at 0. The DefaultValue attributes
        /// on their properties are metadata only and set nothing here.
        /// </summary>
        int _Festschreibeinformation;

        
        int _Formatversion;

        /// <summary>
        /// No initializer, so the format starts as bis2016.
        /// </summary>
        datevversion _DatevFormat;

       
        bool _NutzeTarifToKursmapper;

        public bool NutzeBeleginfoArtFuerGutschriftsnummer { get => nutzeBelegFeld2FuerGutschriftsnummer; set => nutzeBelegFeld2FuerGutschriftsnummer = value; }
        
        k3ToDatevVersion _VersionOfk3ExportOptions;

        bool _NutzeKeinAbweichendesWirtschaftjahr;

        /// <summary>
        /// The explicit false equals the default a bool field gets anyway.
        /// </summary>
        bool _NutzeSmartConfig = false;

        public bool NutzeSmartConfig { get => _NutzeSmartConfig; set => _NutzeSmartConfig = value; }

        /// <summary>
        /// Backing store for Instance. It is static, so it is shared across the process.
        /// </summary>
        static PropertiesForDatev _instance;
        /// <summary>
        /// This is the only flag that starts true, so the conversion is on unless it is turned off.
        /// </summary>
        bool konvertiereNullEuroRechungenZuCentRechnungen = true;

        /// <summary>
        /// Empty body, because the field initializers run before it and supply every default.
        /// </summary>
        public PropertiesForDatev()
        {
         
        }


        public static PropertiesForDatev Instance
        {
            get
            {
                // The null check makes creation lazy. The first read builds the object, and later
                // reads return that same object.
                if (_instance == null)
                {
                    _instance = new PropertiesForDatev();
                }

                return _instance;
            }
        }


        KontenRahmenDeutschland _BWLDefinitionKontenrahmen;

        [Description("Definieren Sie den Kontorahmen Ihres Unternehmens. Mit aktivierter Option und hinterlegten buchhalterischen Kontendaten werden die Buchungen für evtl. Buchhaltungsschnittstellen aufbereitet")]
        public KontenRahmenDeutschland BWLDefinitionKontenrahmen
        {
            get
            {
                return _BWLDefinitionKontenrahmen;
            }
            set
            {
                _BWLDefinitionKontenrahmen = value;
            }
        }
        public bool KonvertiereNullEuroRechungenZuCentRechnungen
        {
            get
            {
                return konvertiereNullEuroRechungenZuCentRechnungen;
            }
            set
            {
                konvertiereNullEuroRechungenZuCentRechnungen = value;
            }
        }

        public bool EliminiereREMarker
        {
            get
            {
                return eliminiereREMarker;
            }
            set
            {
                eliminiereREMarker = value;
            }
        }





        /// <summary>
        /// The date is parsed from text each time an object is constructed, so the current culture
        /// decides how the day and month order is read.
        /// </summary>
        DateTime _BeginnDesGeschaeftsjahres = DateTime.Parse("01.01.1990");

        [Description("Geben Sie das Datum für den Beginn Ihres Geschäftsjahres ein. Dieses Feld muss einmal jährlich aktualisiert werden, um einen ordnungsgemäßen Export zu gewährleisten")]
        public DateTime BeginnDesGeschaeftsjahres
        {
            get
            {
                return _BeginnDesGeschaeftsjahres;
            }
            set
            {
                _BeginnDesGeschaeftsjahres = value;
            }
        }





        string _BeraterNummer;


        [Description("Bitte tragen Sie hier die Beraternummer ein, die Ihnen Datev oder Ihr Berater mitgeteilt hat.")]
        public string BeraterNummer
        {
            get
            {
                return _BeraterNummer;
            }
            set
            {
                _BeraterNummer = value;
            }
        }





        string _MandantenNummer;

        [Description("Bitte tragen Sie hier , die durch Ihren Berater zugewiesene Mandantennummer ein")]
        public string MandantenNummer
        {
            get
            {
                return _MandantenNummer;
            }
            set
            {
                _MandantenNummer = value;
            }
        }




        /// <summary>
        /// Starts at 4. The setter accepts any int, including zero or negative values.
        /// </summary>
        int _Sachkontenlaenge = 4;

        [Description("Tragen Sie hier ein welche Sachkontenlänge bei Ihnen zum Einsatz kommt")]
        public int Sachkontenlaenge
        {
            get
            {
                return _Sachkontenlaenge;
            }
            set
            {
                _Sachkontenlaenge = value;
            }
        }

        /// <summary>
        /// Kept as a string starting as "141". The setter does no format check.
        /// </summary>
        string _DatevVersionsnummer = "141";

        [Description("Verändern Sie diesen Wert bitte nur auf ausdrückliche Anweisung.")]
        public string DatevVersionsnummer
        {
            get
            {
                return _DatevVersionsnummer;
            }
            set
            {
                _DatevVersionsnummer = value;
            }
        }

        public bool NutzeDebitorenErzeugungOnDemand
        {
            get
            {
                return nutzeDebitorenErzeugungOnDemand;
            }
            set
            {
                nutzeDebitorenErzeugungOnDemand = value;
            }
        }


        /// <summary>
        /// DefaultValue only tells tools which value counts as default. For example, XmlSerializer
        /// omits the element when the value equals it, and the attribute does not initialise the
        /// field.
        /// </summary>
        [DefaultValue(0)]
        public int Festschreibeinformation
        {
            get
            {
                return _Festschreibeinformation;
            }
            set
            {
                _Festschreibeinformation = value;
            }
        }

        /// <summary>
        /// The attribute says 1 while the field starts at 0. A new object therefore reports 0 until
        /// a value is set, and XmlSerializer writes 0 but would omit 1.
        /// </summary>
        [DefaultValue(1)]
        public int Formatversion
        {
            get
            {
                return _Formatversion;
            }
            set
            {
                _Formatversion = value;
            }
        }



        rechnungsdatumModus _SchnittstellenDatumsEintrag;

        [Description("Wenn Sie die Buchhaltung aufgrund der erstellten Dokumente handhaben, dann nutzen Sie das Datum der DokumentenErstellung. Wenn Sie bspw. nur DTA nutzen, dann benötigen Sie das Datum des Ausfuehrungstermins")]
        public rechnungsdatumModus SchnittstellenDatumsEintrag
        {
            get
            {
                return _SchnittstellenDatumsEintrag;
            }
            set
            {
                _SchnittstellenDatumsEintrag = value;
            }
        }


        fehlendeDebitorenNummer _RegelFuerFehlendeDebitorenNummer;

        public fehlendeDebitorenNummer RegelFuerFehlendeDebitorenNummer
        {
            get
            {
                return _RegelFuerFehlendeDebitorenNummer;
            }
            set
            {
                _RegelFuerFehlendeDebitorenNummer = value;
            }
        }



        /// <summary>
        /// Starts as the text "10000". Because it is a string, leading zeros and other characters
        /// pass through unchanged.
        /// </summary>
        string _StandardDebitorenKonto = "10000";

        public string StandardDebitorenKonto
        {
            get
            {
                return _StandardDebitorenKonto;
            }
            set
            {
                _StandardDebitorenKonto = value;
            }
        }






        public bool NutzeIndividualDebitorenKontoFallsVorhanden { get => nutzeIndividualDebitorenKontoFallsVorhanden; set => nutzeIndividualDebitorenKontoFallsVorhanden = value; }

        /// <summary>
        /// Lower-case property over _NutzeKeinAbweichendesWirtschaftjahr, which starts false.
        /// </summary>
        public bool nutzeKeinAbweichendesWirtschaftjahr
        {
            get
            {
                return _NutzeKeinAbweichendesWirtschaftjahr;
            }
            set
            {
                _NutzeKeinAbweichendesWirtschaftjahr = value;
            }
        }
        public enum k3ToDatevVersion
        {
            defaultVersion,
            specificSetupWithCustomerOverriteRules
        }


        public k3ToDatevVersion VersionOfk3ExportOptions
        {
            get
            {
                return _VersionOfk3ExportOptions;
            }
            set
            {
                _VersionOfk3ExportOptions = value;
            }
        }


        /// <summary>
        /// Lower-case property over _NutzeTarifToKursmapper, which starts false.
        /// </summary>
        public bool nutzeTarifToKursmapper
        {
            get
            {
                return _NutzeTarifToKursmapper;
            }
            set
            {
                _NutzeTarifToKursmapper = value;
            }
        }

        public enum datevversion
        {
            bis2016,
            ab2017,
            ab2020
        }

        public datevversion DatevFormat
        {
            get
            {
                return _DatevFormat;
            }
            set
            {
                _DatevFormat = value;
            }
        }


        belgfeld2Belegung belegfeld2;

        public belgfeld2Belegung Belegfeld2 { get => belegfeld2; set => belegfeld2 = value; }

        /// <summary>
        /// Neither due-day setting is range-checked. The general one starts at 0, and the
        /// alternative one starts at 1 from its initializer below.
        /// </summary>
        public int AllgemeineFaelligkeitInTagen { get => _allgemeineFaelligkeitInTagen; set => _allgemeineFaelligkeitInTagen = value; }
        public int AlternativeFaelligkeitBeiUeberschreitenDerUrspruenglichenFaelligkeitDurchRechnungslegung { get => _alternativeFaelligkeitBeiUeberschreitenDerUrspruenglichenFaelligkeitDurchRechnungslegung; set => _alternativeFaelligkeitBeiUeberschreitenDerUrspruenglichenFaelligkeitDurchRechnungslegung = value; }
        int _allgemeineFaelligkeitInTagen;
        int _alternativeFaelligkeitBeiUeberschreitenDerUrspruenglichenFaelligkeitDurchRechnungslegung = 1;

        public enum kostenstellen2Nutzung
        {
            keineNutzung,
            KursnummerSchreiben
        }

        /// <summary>
        /// Starts at keineNutzung, value 0.
        /// </summary>
        kostenstellen2Nutzung kostenstellenFeld2;

        public kostenstellen2Nutzung KostenstellenFeld2 { get => kostenstellenFeld2; set => kostenstellenFeld2 = value; }

        List<int> excludedTarifIDs;

        /// <summary>
        /// When the field is null, the getter stores and returns a new empty list, so a read never
        /// yields null and callers can add to it directly. Assigning null makes the next read
        /// create a fresh list. The returned list is the stored one, so edits change this object.
        /// </summary>
        public List<int> ExcludedTarifIDs { get => excludedTarifIDs == null? excludedTarifIDs = new List<int>(): excludedTarifIDs; set => excludedTarifIDs = value; }


        #endregion

        /// <summary>
        /// Has no body. Every field holds a managed value, so disposing releases nothing and the
        /// object stays usable afterwards.
        /// </summary>
        public void Dispose()
        {
        }
    }

   
}
