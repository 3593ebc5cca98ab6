// Stand-in for the maker's shared library Quilting.Common (not shipped with the updater): the
// enumerations that the files name, with the machine-type values that UpdaterModel's comments give.
namespace Quilting.Common.Enumerations
{
    public enum OemTypes
    {
        Undefined,
        ValteLor,
        Peltetor,
        Alribex,
        VelraTo,
        Generic,
        Swing
    }

    public enum ProStitcherTypes
    {
        PRO,
        LITE
    }

    public enum MachineTypes
    {
        INVALID = -2,
        None = -1,
        Undefined = 0x00,
        NihonNewDomestic = 0x01,
        InternationalNew = 0x02,
        NihonNewInternational = 0x03,
        VelraToCrafty = 0x15,
        NihonPhase2Domestic = 0x16,
        NihonPhase2International = 0x17,
        NihonPhase3Domestic = 0x21,
        NihonPhase3International = 0x24,
        InternationalPhase3 = 0x25,
        VelraToOther = 0x26,
        Peltetor = 0x28,
        PeltetorInternational = 0x29,
        PeltetorInternational2 = 0x2A,
        PeltetorInternational3 = 0x2B,
        DevelopmentMachine3 = 0x2C,
        DevelopmentMachine6 = 0x30,
        DevelopmentMachine7 = 0x31,
        DevelopmentMachine5 = 0x33,
        Alribex = 0x100,
        Sweet,
        Simply,
        Coronet,
        QMP16,
        HQ16,
        Avante,
        Fusion,
        Infinity,
        Amara,
        Forte,
        Regalia,
        CrownJewel,
        QMP18,
        KingQuilterElite16,
        QMP20,
        QMP22,
        HandiQuilter30,
        HandiQuilter34,
        MidarmRobotic,
        MidarmBl,
        MidarmQls,
        MidarmMl,
        Talon,
        Natasha,
        Simplicity,
        LittleFriend,
        PSLite,
        PfaffExpressionVision,
        HandiVision
    }
}
