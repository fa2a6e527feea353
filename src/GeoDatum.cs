/*
 * Enumerates the geodetic datums a chart can be set to and gives each one a Description attribute
 * holding its display text. No member sets an explicit value, so each takes an integer in
 * declaration order, starting with Unknown_data at zero. As a result, default(GeoDatum) and any
 * zero-initialised field come out as the "Select a Datum" placeholder rather than a real datum.
 * The Description attribute comes from Torrimex.Obdatra.Common.
 */
using System.Reflection;
using Torrimex.Obdatra.Common;

namespace Torrimex.Obdatra.Applications.AbstractChart
{
    /// <summary>
    /// A list of the different geodatum supported in Obdatra.
    /// </summary>
    [Obfuscation(Feature = "renaming")]
    public enum GeoDatum
    {
        /// <summary>
        /// No datum selected yet.
        /// </summary>
        [Description("Select a Datum")]
        Unknown_data,
        /// <summary>
        /// WGS_72 gets the value 1 because it directly follows Unknown_data. If these values are
        /// ever stored or exchanged as integers, inserting a member anywhere above the end shifts
        /// every later value by one.
        /// </summary>
        [Description("World Geodetic System 1972")]
        WGS_72,
        /// <summary>
        /// WGS_84 holds the value 2. Its Description text and member name differ in form, so code
        /// that looks up a datum by display text must match on the attribute string, not on the
        /// identifier.
        /// </summary>
        [Description("World Geodetic System 1984")]
        WGS_84,
        [Description("European 1950")]
        Europ_1950,
        [Description("Potsdam Datum/ Rauenberg 1929 DHDN")]
        Potsdam_datum,
        [Description("Adindan")]
        Adindan,
        [Description(@"Afgooye")]
        Afgooye,
        [Description(@"Ain el Abd")]
        Ain_abd,
        [Description(@"Anna 1 Astro 1965")]
        Anna_1965,
        [Description(@"Antigua Island Astro 1943")]
        Antigua_1943,
        [Description("Arc 1950")]
        Arc_1950,
        [Description("Arc 1960")]
        Arc_1960,
        [Description("Ascension Island 1958")]
        Adcension_1958,
        /// <summary>
        /// This is a verbatim string, so each doubled quote yields one literal quote and the
        /// displayed text reads Astro Beacon "E" 1945. The @ prefix on the other entries changes
        /// nothing, because none of them holds a backslash or a quote.
        /// </summary>
        [Description(@"Astro Beacon ""E"" 1945")]
        Astro_beacon_1945,
        [Description(@"Astro DOS 71/4")]
        Astro_dos,
        [Description(@"Astro Tern Island (FRIG) 1961")]
        Astro_tern_1961,
        [Description(@"Astronomical Station 1952")]
        Astronomical_1952,
        [Description(@"Australian Geodetic 1966")]
        Australian_1966,
        [Description(@"Australian Geodetic 1984")]
        Australian_1984,
        [Description(@"Ayabelle Lighthouse")]
        Ayabelle,
        [Description(@"Bellevue (IGN)")]
        Bellevue,
        [Description("Bermuda 1957")]
        Bermuda,
        [Description(@"Bissau")]
        Bissau,
        [Description("Bogota Observatory")]
        Bogota,
        [Description(@"Bukit Rimpah")]
        Bukit,
        [Description(@"Camp Area Astro")]
        Camp_area,
        [Description(@"Campo Inchauspe 1969")]
        Campo_1969,
        [Description(@"Canton Island Astro 1966")]
        Canton_astro,
        [Description(@"Cape")]
        Cape,
        [Description(@"Cape Canaveral")]
        Cape_canaveral,
        [Description(@"Carthage")]
        Carthage,
        [Description(@"Chatham Island Astro 1971")]
        Chatam_1971,
        [Description(@"Chua Astro")]
        Chua,
        [Description(@"Corrego Alegre")]
        Corrego,
        [Description(@"Dabola")]
        Dabola,
        [Description(@"Djakarta (Batavia)")]
        Djakarta,
        [Description(@"Dos 1968")]
        Dos_1968,
        [Description(@"Easter Island 1967")]
        Easter_1967,
        [Description(@"European 1979")]
        Europ_1979,
        [Description(@"Fort Thomas 1955")]
        Fort_1955,
        [Description(@"Gan 1970")]
        Gan,
        [Description(@"Geodetic Datum 1949")]
        Geod_datum_1949,
        [Description(@"Graciosa Base SW 1948")]
        Graciosa_1948,
        [Description(@"Guam 1963")]
        Guam_1963,
        [Description(@"Gunung Segara")]
        Gunung,
        [Description(@"GUX 1 Astro")]
        Gux,
        [Description(@"Herat North")]
        Herat,
        [Description(@"Hjorsey 1955")]
        Hjordey,
        [Description(@"Hong Kong 1963")]
        Hong_kong,
        [Description(@"Hu-Tzu-Shan")]
        Hu_tzu_shun,
        /// <summary>
        /// The Indian member (value 50) carries the same display text as Indian_1975 (value 52).
        /// Mapping a Description string back to a member is therefore not one-to-one, and a lookup
        /// by text returns whichever match it finds first.
        /// </summary>
        [Description(@"Indian 1975")]
        Indian,
        [Description(@"Indian 1954")]
        Indian_1954,
        /// <summary>
        /// Indian_1975 is the second member showing "Indian 1975". Only the integer value or the
        /// identifier separates it from Indian.
        /// </summary>
        [Description(@"Indian 1975")]
        Indian_1975,
        /// <summary>
        /// Ireland (value 53) shares its display text "Ireland 1965" with Ordnance_ireland (value
        /// 121), further down the list.
        /// </summary>
        [Description(@"Ireland 1965")]
        Ireland,
        [Description(@"ISTS 061 Astro 1968")]
        Ists_1968,
        [Description(@"ISTS 073 Astro 1969")]
        Ists_1969,
        [Description(@"Johnston Island 1961")]
        Johnston,
        [Description(@"Kandawala")]
        Kandawala,
        [Description(@"Kerguelen Island 1949")]
        Kerguelen,
        [Description(@"Kertau (RSO)")]
        Kertau,
        [Description(@"Kusaie Astro 1951")]
        Kusaie,
        [Description(@"L C 5 Astro 1961")]
        L_c_astro_1961,
        [Description(@"Leigon")]
        Leigon,
        [Description(@"Liberia 1964")]
        Liberia_1964,
        [Description(@"Luzon")]
        Luzon,
        [Description(@"Mahe 1971")]
        Mahe_1971,
        [Description(@"Massawa")]
        Massawa,
        [Description(@"Merchich")]
        Merchich,
        [Description(@"Midway Astro 1961")]
        Midway_1961,
        [Description(@"Minna")]
        Minna,
        [Description(@"Montserrat Island Astro 1958")]
        Montserrat_1958,
        /// <summary>
        /// The apostrophe in the displayed name cannot appear in a C# identifier, so the member
        /// uses an underscore in its place. The Description string keeps the original spelling.
        /// </summary>
        [Description(@"M'poraloko")]
        M_poraloko,
        [Description(@"Nahrwan")]
        Nahrwan,
        /// <summary>
        /// The comma belongs to the display text. Anything that writes these descriptions into
        /// comma-separated output has to quote this entry.
        /// </summary>
        [Description(@"Naparima, BWI")]
        Naparima,
        [Description(@"North American 1927")]
        North_american_1927,
        [Description(@"North American 1983")]
        North_american_1983,
        [Description(@"Observatorio Meteorologico 1939")]
        Observ_meteor_1939,
        [Description(@"Old Egyptian 1907")]
        Old_egyptian_1907,
        [Description(@"Old Hawaiian")]
        Old_hawaiian,
        [Description(@"Oman")]
        Oman,
        [Description(@"Ordnance Survey of Great Britain 36")]
        Ordnance_britain_1936,
        [Description(@"Pico de las Nieves")]
        Pico_nieves,
        [Description(@"Pitcairn Astro 1967")]
        Pitcairn_1967,
        [Description(@"Point 58")]
        Point_58,
        [Description(@"Pointe Noire (1948)")]
        Pointe_noire_1948,
        [Description(@"Porto Santo 1936")]
        Porto_1936,
        [Description(@"Provisional South American (1956)")]
        Provisional_south_american_1956,
        [Description(@"Provisional South Chilean")]
        Provisional_south_chilean_1963,
        [Description(@"Puerto Rico")]
        Puerto_rico,
        [Description(@"Qatar National")]
        Qatar,
        [Description(@"Qornoq")]
        Qornog,
        [Description(@"Reunion")]
        Reunion,
        [Description(@"Rome 1940")]
        Rome_1940,
        [Description(@"Santo (DOS) 1965")]
        Santo_1965,
        [Description(@"Sao Braz")]
        Sao_braz,
        [Description(@"Sapper Hill 1943")]
        Sapper_hill,
        [Description(@"Schwarzeck")]
        Schwarzeck,
        [Description(@"Selvagem Grande 1938")]
        Selvagem_1938,
        [Description(@"South American 1969")]
        South_american_1969,
        [Description(@"South Asia")]
        South_asia,
        [Description(@"Tananarive Observatory 1925")]
        Tananarive_1925,
        [Description(@"Timbalai 1948")]
        Timbalai_1948,
        [Description(@"Tokyo")]
        Tokyo,
        [Description(@"Tristan Astro 1968")]
        Tristan_1968,
        [Description(@"Viti Levu 1916")]
        Viti_levu_1916,
        [Description(@"Wake-Eniwetok")]
        Wake_eniwerot_1960,
        [Description(@"Wake Island Astro 1952")]
        Wake_island_1952,
        [Description(@"Y acare")]
        Yacare,
        [Description(@"Zanderij")]
        Zanderij,
        [Description(@"American Somoa 1962")]
        American_somoa_1962,
        [Description(@"Deception Island")]
        Deception_island,
        [Description(@"Indian 1960")]
        Indian_1960,
        [Description(@"Indonesian 1974")]
        Indonesian_1974,
        [Description(@"North Sahara 1959")]
        North_sahara_1952,
        [Description(@"Pulkovo 1942")]
        Pulkovo_1942,
        /// <summary>
        /// The text here contains the words Pulkovo 1942, as does the description of Pulkovo_1942
        /// just above. A search for that substring therefore matches both members.
        /// </summary>
        [Description(@"S 42 (Pulkovo 1942)")]
        S_42,
        [Description(@"S-JTSK")]
        S_jysk,
        [Description(@"Voirol 1950")]
        Voiro_1950,
        [Description(@"New International (1977)")]
        Average_system_1977,
        /// <summary>
        /// Compensation_1977 displays a shortened form of the text used by
        /// Provisional_south_american_1956, so users see two similar entries for these distinct
        /// values.
        /// </summary>
        [Description(@"Prov So American(1956)")]
        Compensation_1977,
        [Description(@"Finnish KKJ")]
        Finnish,
        /// <summary>
        /// Ordnance_ireland repeats the "Ireland 1965" text of Ireland. A list built from the
        /// descriptions shows that label twice.
        /// </summary>
        [Description(@"Ireland 1965")]
        Ordnance_ireland,
        [Description(@"Modified Kertau (RSO)")]
        Revised_kertau,
        [Description(@"Partial Nahrwan")]
        Revised_nahrwan,
        [Description(@"Rifference Geographic De La Grece (1976)")]
        Ggrs_76,
        [Description(@"Nouvelle Triang Revisee De La Frankce")]
        Nouvelle_france,
        [Description(@"Swedish RT 90 69")]
        Rt_90,
        [Description(@"Geocentric Datum Of Australia")]
        Geocentric_australia,
        [Description(@"Bessel 1854(Bjz72)")]
        Bjz54,
        [Description(@"Bessel 1854 Mod")]
        Modified_bjz54,
        [Description(@"Geodetic Reference System 1980")]
        Gdz80,
        /// <summary>
        /// Local_datum is the last member, with value 131. New datums added below it keep every
        /// existing value unchanged.
        /// </summary>
        [Description(@"Local Selected Datum")]
        Local_datum,
    }
}
