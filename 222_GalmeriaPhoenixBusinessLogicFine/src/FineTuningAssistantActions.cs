/*
 * Builds a fixed, in-memory table of fine-tuning actions keyed by string ids and hands them out
 * through a read-only indexer. Every entry is created once in the constructor, and nothing is
 * added or removed afterwards, so the valid ids are exactly the keys listed there. The injected
 * trimmer value order service goes only to the noise-related actions. The gain and MPO trimmer
 * actions are built from literal value arrays instead. Callers fetch an action by id and get back
 * the same stored instance on every call for that id, or an ArgumentException when the id is
 * unknown.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant
{
    /// <summary>
    /// Exported under its own concrete type rather than an interface, with IsSingleton set to true.
    /// </summary>
    [Export(typeof(FineTuningAssistantActions), IsSingleton = true)]
    internal class FineTuningAssistantActions
    {
        /// <summary>
        /// Maps each action id to the one action object built for it. It is filled only in the
        /// constructor and read only by the indexer. Keys use the default string comparer, which is
        /// ordinal and case-sensitive, so the same id in lowercase hex would not match.
        /// </summary>
        private readonly Dictionary<string, FineTuningAssistantAction> actionDictionary;

        /// <summary>
        /// Marked with ImportingConstructor. The one service it receives is not stored on this
        /// class. It is passed by reference to every noise-related action below, so they all share
        /// that single service object.
        /// </summary>
        [ImportingConstructor]
        internal FineTuningAssistantActions(ITrimmerValueOrderService trimmerValueOrderService)
        {
            // Created before any Add call. Each Add below throws ArgumentException if its key is
            // already present, so a repeated id among these entries would make construction itself
            // fail instead of replacing the earlier action.
            actionDictionary = new Dictionary<string, FineTuningAssistantAction>();

            // Each entry passes its own dictionary key again as the action's first argument, so
            // the key and that argument must be edited together to keep the lookup id and the
            // action's own id equal. All noise-related entries, from here through the
            // ComplexAndTransition pair, pass the same integer 1 and the shared service.
            actionDictionary.Add("828C2FB59CF63000FB552CF231CCF5FE90DE6A09", new FineTuningAssistantTransientNoiseReductionAction("828C2FB59CF63000FB552CF231CCF5FE90DE6A09", 1, trimmerValueOrderService));
            actionDictionary.Add("6651CD24AF6BB301C1F41AA9E92F32D468691F6B", new FineTuningAssistantTransientNoiseReductionAction("6651CD24AF6BB301C1F41AA9E92F32D468691F6B", 1, trimmerValueOrderService));
            // Most noise action kinds are registered twice under two different ids, each id
            // getting its own separate instance of the same type.
            actionDictionary.Add("A7223D8832ABA3F395E8DB26468C67A2E5861066", new FineTuningAssistantNoiseSuppressionComplexAndTargetLossAction("A7223D8832ABA3F395E8DB26468C67A2E5861066", 1, trimmerValueOrderService));
            actionDictionary.Add("94FBC421577AB52375DA9A77FDD2B9638791B486", new FineTuningAssistantNoiseSuppressionComplexAndTargetLossAction("94FBC421577AB52375DA9A77FDD2B9638791B486", 1, trimmerValueOrderService));
            actionDictionary.Add("91C112C814E8A20402253AF56AB4C887B5E54328", new FineTuningAssistantNoiseSuppressionAndOmniDirectionalityAction("91C112C814E8A20402253AF56AB4C887B5E54328", 1, trimmerValueOrderService));
            actionDictionary.Add("DD04A17E6862885C1B8437745A46F872EC215619", new FineTuningAssistantNoiseSuppressionAndOmniDirectionalityAction("DD04A17E6862885C1B8437745A46F872EC215619", 1, trimmerValueOrderService));
            actionDictionary.Add("223F357AB3A10D27960A5FF80C2921537F7FA083", new FineTuningAssistantNoiseSuppressionComplexTransitionAndTargetLossAction("223F357AB3A10D27960A5FF80C2921537F7FA083", 1, trimmerValueOrderService));
            actionDictionary.Add("06DD7249116906F639D02DFCCC7BCEBF1E42D1E1", new FineTuningAssistantNoiseSuppressionComplexTransitionAndTargetLossAction("06DD7249116906F639D02DFCCC7BCEBF1E42D1E1", 1, trimmerValueOrderService));
            // This is the only noise-related kind with a single id; every other noise action type
            // in this block has two entries.
            actionDictionary.Add("F92E5DBF207BE572EC4DA752182465EDF0C60769", new FineTuningAssistantNoiseAttenuationSimpleAction("F92E5DBF207BE572EC4DA752182465EDF0C60769", 1, trimmerValueOrderService));
            actionDictionary.Add("851D87EC8DAD64E7C1C9C13847CA7BF9E7C97F91", new FineTuningAssistantNoiseSuppressionSimpleAndComplexAction("851D87EC8DAD64E7C1C9C13847CA7BF9E7C97F91", 1, trimmerValueOrderService));
            actionDictionary.Add("16FDFBB8C904ECEFE566962676FBC8DB85284B6D", new FineTuningAssistantNoiseSuppressionSimpleAndComplexAction("16FDFBB8C904ECEFE566962676FBC8DB85284B6D", 1, trimmerValueOrderService));
            actionDictionary.Add("C681C0C522C95EF1F5C5C0C89B377FE4602ACD8D", new FineTuningAssistantNoiseSuppressionAndTransitionAction("C681C0C522C95EF1F5C5C0C89B377FE4602ACD8D", 1, trimmerValueOrderService));
            actionDictionary.Add("0F2DCB9B8429F13E5D7AA8770A4EE891BA9F135C", new FineTuningAssistantNoiseSuppressionAndTransitionAction("0F2DCB9B8429F13E5D7AA8770A4EE891BA9F135C", 1, trimmerValueOrderService));
            actionDictionary.Add("E200ABD0F6E81ABBADBD74BB90F4E2F6F87E0558", new FineTuningAssistantNoiseSuppressionComplexAndTransitionAction("E200ABD0F6E81ABBADBD74BB90F4E2F6F87E0558", 1, trimmerValueOrderService));
            actionDictionary.Add("C281FA6EB26A5516CC1E6F3B68B024BB1B1C257D", new FineTuningAssistantNoiseSuppressionComplexAndTransitionAction("C281FA6EB26A5516CC1E6F3B68B024BB1B1C257D", 1, trimmerValueOrderService));
            // Gain trimmer entries take no service, only a literal three-by-three table of
            // doubles, and every value in these tables is -2.0, 0.0 or 2.0. Each entry builds its
            // arrays with fresh new expressions, so no two actions share an inner array object.
            actionDictionary.Add("48821484FF6E38CA01BDC05BAA6EE04EB9B12D8A", new FineTuningAssistantGainTrimmerAction("48821484FF6E38CA01BDC05BAA6EE04EB9B12D8A", new[] { new[] { 2.0, 2.0, 2.0 }, new[] { 2.0, 2.0, 2.0 }, new[] { 2.0, 2.0, 2.0 } }));
            actionDictionary.Add("0772FF49D67D265737F798BA3B9ED5BBD0EAE3F6", new FineTuningAssistantGainTrimmerAction("0772FF49D67D265737F798BA3B9ED5BBD0EAE3F6", new[] { new[] { 0.0, 2.0, 2.0 }, new[] { 0.0, 2.0, 2.0 }, new[] { 0.0, 2.0, 2.0 } }));
            actionDictionary.Add("7457FE2688E97552C5AFB0B0E385D7605AD548A7", new FineTuningAssistantGainTrimmerAction("7457FE2688E97552C5AFB0B0E385D7605AD548A7", new[] { new[] { 2.0, 2.0, 2.0 }, new[] { 0.0, 0.0, 0.0 }, new[] { 0.0, 0.0, 0.0 } }));
            actionDictionary.Add("176FC6EC9BD37339AC4FE66A5B81D0EF7B261F00", new FineTuningAssistantGainTrimmerAction("176FC6EC9BD37339AC4FE66A5B81D0EF7B261F00", new[] { new[] { 0.0, 2.0, 2.0 }, new[] { 0.0, 0.0, 0.0 }, new[] { 0.0, 0.0, 0.0 } }));
            // This all -2.0 table appears again under later ids, and those are separate entries
            // keyed by id. Removing one as a duplicate would make lookups for its id reach the
            // exception in the indexer.
            actionDictionary.Add("D27B6AB79104F884EE4B7720BA0F22D2A87752AD", new FineTuningAssistantGainTrimmerAction("D27B6AB79104F884EE4B7720BA0F22D2A87752AD", new[] { new[] { -2.0, -2.0, -2.0 }, new[] { -2.0, -2.0, -2.0 }, new[] { -2.0, -2.0, -2.0 } }));
            actionDictionary.Add("E2DB3FF1EEEADB2F6FBC18EDE4B954948C256C2A", new FineTuningAssistantGainTrimmerAction("E2DB3FF1EEEADB2F6FBC18EDE4B954948C256C2A", new[] { new[] { 0.0, -2.0, -2.0 }, new[] { 0.0, -2.0, -2.0 }, new[] { 0.0, -2.0, -2.0 } }));
            actionDictionary.Add("59572EC974CC148E663A5AD606DECC939DA4160C", new FineTuningAssistantGainTrimmerAction("59572EC974CC148E663A5AD606DECC939DA4160C", new[] { new[] { 0.0, 0.0, 0.0 }, new[] { 0.0, 0.0, 0.0 }, new[] { -2.0, -2.0, -2.0 } }));
            actionDictionary.Add("74373E5E175493B8611F00182D858A0A8DFB9FEA", new FineTuningAssistantGainTrimmerAction("74373E5E175493B8611F00182D858A0A8DFB9FEA", new[] { new[] { 0.0, 0.0, 0.0 }, new[] { 0.0, 0.0, 0.0 }, new[] { 0.0, -2.0, -2.0 } }));
            actionDictionary.Add("8558496447FD6D3D75901255EEF055480625BD25", new FineTuningAssistantGainTrimmerAction("8558496447FD6D3D75901255EEF055480625BD25", new[] { new[] { 0.0, 0.0, 0.0 }, new[] { -2.0, -2.0, -2.0 }, new[] { 0.0, 0.0, 0.0 } }));
            actionDictionary.Add("B95CF7454C0832223DCDA60D6E11F62D889483BD", new FineTuningAssistantGainTrimmerAction("B95CF7454C0832223DCDA60D6E11F62D889483BD", new[] { new[] { 0.0, 0.0, 0.0 }, new[] { 0.0, -2.0, -2.0 }, new[] { 0.0, 0.0, 0.0 } }));
            actionDictionary.Add("574BCA8CEC555991778FE98DCC71ABD57CB873F7", new FineTuningAssistantGainTrimmerAction("574BCA8CEC555991778FE98DCC71ABD57CB873F7", new[] { new[] { -2.0, -2.0, -2.0 }, new[] { 0.0, 0.0, 0.0 }, new[] { 0.0, 0.0, 0.0 } }));
            actionDictionary.Add("F8AB8AFAC32105213F9E939119D2E9FB67495B03", new FineTuningAssistantGainTrimmerAction("F8AB8AFAC32105213F9E939119D2E9FB67495B03", new[] { new[] { 0.0, -2.0, -2.0 }, new[] { 0.0, 0.0, 0.0 }, new[] { 0.0, 0.0, 0.0 } }));
            // Some tables change a single position in every row, as here with -2.0 only in the
            // first column of each row. Others change only one row and leave the other two at 0.0.
            actionDictionary.Add("453E3342C3119E6D613EEF86117ADFFF8A2A7521", new FineTuningAssistantGainTrimmerAction("453E3342C3119E6D613EEF86117ADFFF8A2A7521", new[] { new[] { -2.0, 0.0, 0.0 }, new[] { -2.0, 0.0, 0.0 }, new[] { -2.0, 0.0, 0.0 } }));
            actionDictionary.Add("D0EE0D7455A823B90FAB511599C92E9556D25883", new FineTuningAssistantGainTrimmerAction("D0EE0D7455A823B90FAB511599C92E9556D25883", new[] { new[] { 0.0, 0.0, 0.0 }, new[] { 0.0, 0.0, -2.0 }, new[] { 0.0, 0.0, -2.0 } }));
            actionDictionary.Add("FC00780BC4F812E304A306B2252C7780301E68F4", new FineTuningAssistantGainTrimmerAction("FC00780BC4F812E304A306B2252C7780301E68F4", new[] { new[] { 2.0, 2.0, 2.0 }, new[] { 2.0, 2.0, 2.0 }, new[] { 0.0, 0.0, 0.0 } }));
            actionDictionary.Add("6D4A76C3B2443E2AA4378EFB2D81B176FD162B3C", new FineTuningAssistantGainTrimmerAction("6D4A76C3B2443E2AA4378EFB2D81B176FD162B3C", new[] { new[] { 0.0, 2.0, 2.0 }, new[] { 0.0, 2.0, 2.0 }, new[] { 0.0, 0.0, 0.0 } }));
            actionDictionary.Add("478F190EFCB8D0FFFFE4E04A51B13C104D06C827", new FineTuningAssistantGainTrimmerAction("478F190EFCB8D0FFFFE4E04A51B13C104D06C827", new[] { new[] { -2.0, -2.0, -2.0 }, new[] { -2.0, -2.0, -2.0 }, new[] { -2.0, -2.0, -2.0 } }));
            actionDictionary.Add("837612D913F73FB7F52E7348E2FA2E476923BA08", new FineTuningAssistantGainTrimmerAction("837612D913F73FB7F52E7348E2FA2E476923BA08", new[] { new[] { 0.0, -2.0, -2.0 }, new[] { 0.0, -2.0, -2.0 }, new[] { 0.0, -2.0, -2.0 } }));
            // Same all 2.0 table as the first gain entry, but under a different id and held as a
            // different action instance.
            actionDictionary.Add("9EB9B97E7A4D724215E370F5DA321F144B118060", new FineTuningAssistantGainTrimmerAction("9EB9B97E7A4D724215E370F5DA321F144B118060", new[] { new[] { 2.0, 2.0, 2.0 }, new[] { 2.0, 2.0, 2.0 }, new[] { 2.0, 2.0, 2.0 } }));
            actionDictionary.Add("E8C90AAE2F208B1535C2EDD811D77387E05D53D0", new FineTuningAssistantGainTrimmerAction("E8C90AAE2F208B1535C2EDD811D77387E05D53D0", new[] { new[] { 0.0, 2.0, 2.0 }, new[] { 0.0, 2.0, 2.0 }, new[] { 0.0, 2.0, 2.0 } }));
            actionDictionary.Add("A8FF3B7A47F61AD0203E54D19783A78E86E59B3E", new FineTuningAssistantGainTrimmerAction("A8FF3B7A47F61AD0203E54D19783A78E86E59B3E", new[] { new[] { -2.0, -2.0, -2.0 }, new[] { -2.0, -2.0, -2.0 }, new[] { -2.0, -2.0, -2.0 } }));
            actionDictionary.Add("1981804277AE0273141F361CDA36FA7D0AB2C7F7", new FineTuningAssistantGainTrimmerAction("1981804277AE0273141F361CDA36FA7D0AB2C7F7", new[] { new[] { 0.0, -2.0, -2.0 }, new[] { 0.0, -2.0, -2.0 }, new[] { 0.0, -2.0, -2.0 } }));
            actionDictionary.Add("5B8E87D2223B3F93D7E6C19B766C0770EE537A79", new FineTuningAssistantGainTrimmerAction("5B8E87D2223B3F93D7E6C19B766C0770EE537A79", new[] { new[] { 2.0, 0.0, 0.0 }, new[] { 2.0, 0.0, 0.0 }, new[] { 0.0, 0.0, 0.0 } }));
            actionDictionary.Add("142D17CB8A8B2F72CD8AE295DBA7B7E7E049DA4C", new FineTuningAssistantGainTrimmerAction("142D17CB8A8B2F72CD8AE295DBA7B7E7E049DA4C", new[] { new[] { -2.0, 0.0, 0.0 }, new[] { -2.0, 0.0, 0.0 }, new[] { 0.0, 0.0, 0.0 } }));
            actionDictionary.Add("A16EA79EA4BA3C3E8F1E60D655400879C3DDF7A7", new FineTuningAssistantGainTrimmerAction("A16EA79EA4BA3C3E8F1E60D655400879C3DDF7A7", new[] { new[] { -2.0, 0.0, 0.0 }, new[] { -2.0, 0.0, 0.0 }, new[] { -2.0, 0.0, 0.0 } }));
            // Here the change sits in the middle row only and covers just its first two positions,
            // so the tables are not limited to whole rows or whole columns.
            actionDictionary.Add("779D75F2D2DD6598E82FF389FF65C5CB456FAA6D", new FineTuningAssistantGainTrimmerAction("779D75F2D2DD6598E82FF389FF65C5CB456FAA6D", new[] { new[] { 0.0, 0.0, 0.0 }, new[] { 2.0, 2.0, 0.0 }, new[] { 0.0, 0.0, 0.0 } }));
            actionDictionary.Add("A5331A68F1223C12FFD30C0E2A83884E52D36DEE", new FineTuningAssistantGainTrimmerAction("A5331A68F1223C12FFD30C0E2A83884E52D36DEE", new[] { new[] { 0.0, 2.0, 0.0 }, new[] { 0.0, 2.0, 0.0 }, new[] { 0.0, 2.0, 0.0 } }));
            actionDictionary.Add("AD04469FBB410D056312B5F8EF974B39A59C064C", new FineTuningAssistantGainTrimmerAction("AD04469FBB410D056312B5F8EF974B39A59C064C", new[] { new[] { 0.0, 0.0, -2.0 }, new[] { 0.0, 0.0, -2.0 }, new[] { 0.0, 0.0, -2.0 } }));
            actionDictionary.Add("3C3C1B5B115D22F4D58A333D4FF6AB06D1942ABD", new FineTuningAssistantGainTrimmerAction("3C3C1B5B115D22F4D58A333D4FF6AB06D1942ABD", new[] { new[] { 2.0, 0.0, 0.0 }, new[] { 2.0, 0.0, 0.0 }, new[] { 2.0, 0.0, 0.0 } }));
            actionDictionary.Add("57B6CF0972CA28FAFCCE74EB1F38590C0992B488", new FineTuningAssistantGainTrimmerAction("57B6CF0972CA28FAFCCE74EB1F38590C0992B488", new[] { new[] { -2.0, -2.0, -2.0 }, new[] { -2.0, -2.0, -2.0 }, new[] { 0.0, 0.0, 0.0 } }));
            actionDictionary.Add("6BDC14C85FD7BFD91A35FC321D9549163960A25C", new FineTuningAssistantGainTrimmerAction("6BDC14C85FD7BFD91A35FC321D9549163960A25C", new[] { new[] { 0.0, -2.0, -2.0 }, new[] { 0.0, -2.0, -2.0 }, new[] { 0.0, 0.0, 0.0 } }));
            actionDictionary.Add("99EC7D03C4A88FD2A2F9F581ED7FB5BB275F319D", new FineTuningAssistantGainTrimmerAction("99EC7D03C4A88FD2A2F9F581ED7FB5BB275F319D", new[] { new[] { 0.0, 0.0, -2.0 }, new[] { 0.0, 0.0, -2.0 }, new[] { 0.0, 0.0, -2.0 } }));
            actionDictionary.Add("DA75297AF46426BDC6324ABF90E118A04386E277", new FineTuningAssistantGainTrimmerAction("DA75297AF46426BDC6324ABF90E118A04386E277", new[] { new[] { 0.0, 0.0, 0.0 }, new[] { 0.0, 0.0, 0.0 }, new[] { 2.0, 2.0, 2.0 } }));
            actionDictionary.Add("4A817733D58828331F579CDF2E3DA51637703741", new FineTuningAssistantGainTrimmerAction("4A817733D58828331F579CDF2E3DA51637703741", new[] { new[] { 0.0, 0.0, 0.0 }, new[] { 0.0, 0.0, 0.0 }, new[] { 0.0, 2.0, 2.0 } }));
            actionDictionary.Add("06200F57FFD6687370AABBA926D54EBDC2EDE8D9", new FineTuningAssistantGainTrimmerAction("06200F57FFD6687370AABBA926D54EBDC2EDE8D9", new[] { new[] { 0.0, 0.0, 0.0 }, new[] { -2.0, -2.0, 0.0 }, new[] { 0.0, 0.0, 0.0 } }));
            actionDictionary.Add("686BAD8A1A17ABE255D2E1ECF22920CC1F3E88FB", new FineTuningAssistantGainTrimmerAction("686BAD8A1A17ABE255D2E1ECF22920CC1F3E88FB", new[] { new[] { 0.0, 0.0, 0.0 }, new[] { 0.0, -2.0, 0.0 }, new[] { 0.0, 0.0, 0.0 } }));
            actionDictionary.Add("1593A5657F3956113F5844B8F5DEFD7C2BA4096D", new FineTuningAssistantGainTrimmerAction("1593A5657F3956113F5844B8F5DEFD7C2BA4096D", new[] { new[] { 0.0, 0.0, 0.0 }, new[] { 0.0, 2.0, 0.0 }, new[] { 0.0, 0.0, 0.0 } }));
            actionDictionary.Add("564E10391EBAD5B656A8323A712115FA6997D6C5", new FineTuningAssistantGainTrimmerAction("564E10391EBAD5B656A8323A712115FA6997D6C5", new[] { new[] { 0.0, 2.0, 0.0 }, new[] { 0.0, 2.0, 0.0 }, new[] { 0.0, 0.0, 0.0 } }));
            actionDictionary.Add("F8B0DDB166682BF67A713AE5216F70A6105F5817", new FineTuningAssistantGainTrimmerAction("F8B0DDB166682BF67A713AE5216F70A6105F5817", new[] { new[] { 0.0, 0.0, -2.0 }, new[] { 0.0, 0.0, -2.0 }, new[] { 0.0, 0.0, 0.0 } }));
            actionDictionary.Add("EEEE916C5C09AF883DC2D606B4D8ED676112C213", new FineTuningAssistantGainTrimmerAction("EEEE916C5C09AF883DC2D606B4D8ED676112C213", new[] { new[] { 0.0, 0.0, 0.0 }, new[] { 0.0, 2.0, 2.0 }, new[] { 0.0, 0.0, 0.0 } }));
            actionDictionary.Add("199E5D46BF40251C1A3E3C424B044E061D1E4221", new FineTuningAssistantGainTrimmerAction("199E5D46BF40251C1A3E3C424B044E061D1E4221", new[] { new[] { 0.0, 0.0, 0.0 }, new[] { 0.0, 0.0, 2.0 }, new[] { 0.0, 0.0, 0.0 } }));
            actionDictionary.Add("7195650A72D94AF820F2E5A10248E55D8F389CE5", new FineTuningAssistantGainTrimmerAction("7195650A72D94AF820F2E5A10248E55D8F389CE5", new[] { new[] { 0.0, 0.0, 0.0 }, new[] { 0.0, 0.0, 0.0 }, new[] { -2.0, 0.0, 0.0 } }));
            actionDictionary.Add("2C8ED8A2278C789AEE469CEC932017210FD90073", new FineTuningAssistantGainTrimmerAction("2C8ED8A2278C789AEE469CEC932017210FD90073", new[] { new[] { 0.0, 0.0, -2.0 }, new[] { 0.0, 0.0, -2.0 }, new[] { 0.0, 0.0, -2.0 } }));
            actionDictionary.Add("D35D514030AECA86EE9BB39773FF066FE768B0FF", new FineTuningAssistantGainTrimmerAction("D35D514030AECA86EE9BB39773FF066FE768B0FF", new[] { new[] { 0.0, -2.0, 0.0 }, new[] { 0.0, -2.0, 0.0 }, new[] { 0.0, -2.0, 0.0 } }));
            // Tables can also skip the middle position, as here, where the second and third rows
            // adjust their first and last values but leave the middle at 0.0.
            actionDictionary.Add("08D32D4605DEE48D0C3F29BEFA6CE36102BC436D", new FineTuningAssistantGainTrimmerAction("08D32D4605DEE48D0C3F29BEFA6CE36102BC436D", new[] { new[] { 0.0, 0.0, 0.0 }, new[] { -2.0, 0.0, -2.0 }, new[] { -2.0, 0.0, -2.0 } }));
            actionDictionary.Add("0BBD7778A0D3F7191D630D13F7BD75D108209A35", new FineTuningAssistantGainTrimmerAction("0BBD7778A0D3F7191D630D13F7BD75D108209A35", new[] { new[] { 0.0, 0.0, 0.0 }, new[] { -2.0, -2.0, 0.0 }, new[] { -2.0, -2.0, 0.0 } }));
            actionDictionary.Add("837C66B1CEA7647B0100E4DC76713B1D0C86E6D6", new FineTuningAssistantGainTrimmerAction("837C66B1CEA7647B0100E4DC76713B1D0C86E6D6", new[] { new[] { 0.0, 0.0, 0.0 }, new[] { 0.0, -2.0, 0.0 }, new[] { 0.0, -2.0, 0.0 } }));
            actionDictionary.Add("1F13C5407E9222DD39E5B1426A5C4A3AFA7F66B2", new FineTuningAssistantGainTrimmerAction("1F13C5407E9222DD39E5B1426A5C4A3AFA7F66B2", new[] { new[] { 0.0, 0.0, 0.0 }, new[] { 0.0, 0.0, 0.0 }, new[] { 0.0, -2.0, 0.0 } }));
            // MPO trimmer entries take a single flat array of three doubles instead of a table.
            // The two registered here differ only in sign: all -2.0 versus all 2.0.
            actionDictionary.Add("E20B0B37DC649F3298969EC3482C0717B01D32A4", new FineTuningAssistantMpoTrimmerAction("E20B0B37DC649F3298969EC3482C0717B01D32A4", new[]{ -2.0, -2.0, -2.0 }));
            actionDictionary.Add("C50CC69531E2F7075F7447D22DA40A8E68116A2E", new FineTuningAssistantMpoTrimmerAction("C50CC69531E2F7075F7447D22DA40A8E68116A2E", new[]{ 2.0, 2.0, 2.0 }));
        }

        /// <summary>
        /// This read-only indexer is the class's only way to reach an action. With no setter and no
        /// enumeration, callers must either pass a registered id or handle the exception thrown for
        /// an unknown one.
        /// </summary>
        public FineTuningAssistantAction this[string actionId]
        {
            get
            {
                // A null actionId makes ContainsKey throw ArgumentNullException before this check
                // can fail, so null never reaches the message below. For a registered id, such as
                // the first noise entry's key, the check passes and the stored action object is
                // returned unchanged.
                if (actionDictionary.ContainsKey(actionId))
                {
                    return actionDictionary[actionId];
                }

                // Any id that is not among the constructor's keys ends here, including one that
                // differs only in letter case. The message appends the id as given, so an unknown
                // "abc" yields "Action not found abc".
                throw new ArgumentException("Action not found " + actionId);
            }
        }
    }
}
