/*
 * Lists the bet types; the values keep default ordinals, from zero for BET_TYPE_JB up to nine.
 */
using MelsaBex.Resources.Strings;

namespace MelsaBex.Model
{
    public enum BetTypeEnum
    {
        BET_TYPE_JB,
        BET_TYPE_SENINHA,
        BET_TYPE_QUININHA,
        BET_TYPE_INSTANTANEA,
        BET_TYPE_MEGALOTO,
        BET_TYPE_LOTINHA,
        BET_TYPE_FUTEBOL,
        BET_TYPE_BOLAO,
        BET_TYPE_JB_INSTANTANEO,
        BET_TYPE_JOCKEY
    }
}
