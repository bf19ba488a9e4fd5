/*
 * Supplies fixed key strings as static read-only fields, grouped in two classes, with no other
 * state and no required order of use. Being readonly rather than const, the values are read at run
 * time instead of being copied into callers.
 */
namespace DrabeTia.Glue
{
    //ini file3
    internal static class FileIni3And8
    {
        internal static readonly string block_tree = "block_tree";
        /// <summary>
        /// securityNode is the one field whose value differs from its own name: it holds
        /// SecurityCode.
        /// </summary>
        internal static readonly string securityNode = "SecurityCode";
        /// <summary>
        /// Each block_content_ value repeats its field name exactly, prefix included, so editing a
        /// value changes the key it matches.
        /// </summary>
        internal static readonly string block_content_zr = "block_content_zr";
        internal static readonly string block_content_util = "block_content_util";
        internal static readonly string block_content_region = "block_content_region";
        internal static readonly string block_content_other = "block_content_other";
        internal static readonly string block_content_mg_industry = "block_content_mg_industry";
        internal static readonly string block_content_mg_etf = "block_content_mg_etf";
        internal static readonly string block_content_mg = "block_content_mg";
        internal static readonly string block_content_industry3 = "block_content_industry3";
        internal static readonly string block_content_industry = "block_content_industry";
        internal static readonly string block_content_hk_industry = "block_content_hk_industry";
        internal static readonly string block_content_hk = "block_content_hk";
        internal static readonly string block_content_fs = "block_content_fs";
        internal static readonly string block_content_every_day = "block_content_every_day";
        internal static readonly string block_content_conception = "block_content_conception";
        internal static readonly string block_content_bond_stock_link = "block_content_bond_stock_link";
        internal static readonly string block_content_bond = "block_content_bond";
    }

    internal static  class BlockAttribte
    {
        internal static readonly string BlockId = "BlockId";
        internal static readonly string DisplayName = "DisplayName";
        /// <summary>
        /// SecuritieCodes and Securities are separate keys with different spellings, so one cannot
        /// stand in for the other.
        /// </summary>
        internal static readonly string SecuritieCodes = "SecuritieCodes";
        internal static readonly string Securities = "Securities";
    }
}
