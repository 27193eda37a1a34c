/*
 * Imports monitoring rules from an exported XML file and turns each exported row into a typed
 * Omega rule record, all through one RenvaRixContext. Each row passes through several steps in
 * turn: it comes from RSCache.ReadXml, goes through the name filters and a RULE_TYPE parse, and
 * then through GUID-list lookups that pick the target table class and folder uuid. Next the
 * tab-separated RULE_DEF_1 text is parsed by type, plus RULE_DEF_2 for one family, before the
 * record gets its header and checksum and is saved on its own. An ImportBKUSummary collects
 * counters, name maps and per-rule mapping entries during the loop, and a copy of it is handed to
 * _host.bku whether the run finishes or throws. Simulation mode runs every step except
 * SaveChanges.
 */
namespace MibeVio
{
    using DrareVel;
    using RalriTor;
    using RalriTor.Helper;
    using GarroLia;
    using TellaVo;
    using DrasaRex;
    using RenvaRix;
    using RenvaRix.Models;
    using ObleNia;
    using WelmeRix;
    using CyraLix;
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;   // For DbContext
    using System.IO;
    using System.Linq;

    public partial class OmegaWebApi : DrareVel.MyMarshalByRefObject, TellaVo.OmegaWebApiInterface
    {
        /// <summary>
        /// Returns true once the whole file has been walked, and false when an exception escapes
        /// the per-row handling, for example while reading the XML or opening the context. Per-row
        /// problems are counted in the summary and do not change the result. bOverwrite lets
        /// existing rules with the same name be updated, and bSimulate skips saving. explictObjects
        /// and implicitObjects restrict or force which names are taken. excludeUuids, together with
        /// usedRuleNames, drops listed source objects unless their name is in use. suffix is only
        /// handed on to ReadXml.
        /// </summary>
        public bool ImportATRules(string xmlPath, bool bOverwrite, bool bSimulate, List<String> usedRuleNames, List<Guid> excludeUuids, List<String> explictObjects, List<String> implicitObjects, String suffix)
        {
            #region GUIDs
            // Rule types in this list are built as OmegaSDKRuleDNSTable records and filed under
            // theOldADQueryFolderUuid. Their RULE_DEF_1 is read as six or eleven tab-separated
            // fields holding an optional threshold, an object name, an object type and a save
            // flag.
            Guid[] theOldADQueryRuleTypes = new Guid[]
            {
                new Guid("2b8a1f3e-4b71-400b-b945-a157ded05f05"),
                new Guid("a6ff4034-50ab-4914-8f40-25cb5e354086"),
                new Guid("fdd926d2-d8a1-4633-be37-3c85d3a741de"),
            };
            // Folder uuid given to every rule whose type is in theOldADQueryRuleTypes, both when
            // the rule is created and when an existing DNS rule is overwritten.
            Guid theOldADQueryFolderUuid = new Guid("962AC0B8-2867-4479-8AB9-64F29FF6EB33");
            // Rule types built as OmegaSDKRuleActiveDirectoryTable records under
            // theOldADFolderUuid. Their RULE_DEF_1 has the same layout as the DNS family, but
            // fields 2 and 3 hold a logon user and an encoded password that is re-encrypted on
            // import.
            Guid[] theOldADRuleTypes = new Guid[]
            {
                new Guid("fdc21bec-aedf-5578-9cd2-e2d30ee23c63"),
                new Guid("3161a059-a664-49cc-9a4f-c531bdcbb6ae"),
                new Guid("fdc21bec-aedf-4701-9cd2-e2d30ee23c63"),
            };
            // Folder uuid for the theOldADRuleTypes family, assigned on creation and on overwrite
            // alike.
            Guid theOldADFolderUuid = new Guid("D2816A05-ADED-4414-BB00-E26FCB5ABC74");
            // Rule types built as OmegaSDKRuleLDAPQueryTable records with query_type 2 under
            // theOldADQueryType. Their RULE_DEF_1 starts with the threshold at field 0 and a
            // numeric parameter at field 1.
            Guid[] theOldResourceRuleTypes = new Guid[]
            {
                new Guid("471846f5-fafc-5e36-ab0e-cf76a78b5da8"),
                new Guid("471846f5-fafc-4e25-ab0e-cf76a78b5da8"),
                new Guid("0ccbaa7f-7dcf-4128-bf3d-6d28f36b1486"),
            };
            // Rule types built as LDAP query records with query_type 1. They share a parsing
            // branch with the created and unchanged-password lists, where the threshold sits at
            // field 12. Two entries here are the 32-digit results of padding short RULE_TYPE
            // strings inside the loop.
            Guid[] theOldLockedADQueryRuleTypes = new Guid[]
            {
                new Guid("bf3066fb-044b-476c-4c4a-7b6adbb12ef0"),
                new Guid("bf3066fb-044b-476c-8c8a-7b6adbb12ef0"),
                new Guid("01d447af-6c77-4ea3-b4a3-22dd01e23bb2"),
            };
            // LDAP query records with query_type 3. They are parsed together with
            // theOldBadPasswordADQueryRuleTypes, with param_value_1 and param_value_2 read from
            // fields 1 and 2 in that order.
            Guid[] theOldDisabledADQueryRuleTypes = new Guid[]
            {
                new Guid("c8704f4b-4e3d-483e-6666-2f5afdc988b6"),
                new Guid("c8704f4b-4e3d-483e-8458-2f5afdc988b6"),
                new Guid("046a0334-1cda-4688-95a2-4944bd687935"),
            };
            // LDAP query records with query_type 4. The layout is the same as the previous list,
            // except that fields 1 and 2 go to param_value_2 and param_value_1, i.e. swapped.
            Guid[] theOldBadPasswordADQueryRuleTypes = new Guid[]
            {
                new Guid("68d60ba1-cb9a-45ea-97d2-c9d6fbe3d7be"),
                new Guid("85d60ba1-cb9a-45ea-92d2-c9d6fbe3d7be"),
                new Guid("f3c9f803-227e-4c06-a174-622c25a4ba16"),
            };
            // LDAP query records with query_type 5, parsed in the same branch and with the same
            // field positions as the locked list.
            Guid[] theOldCreatedADQueryRuleTypes = new Guid[]
            {
                new Guid("12345f91-a3e8-4741-8d78-0c63c8cccf43"),
                new Guid("14403f91-a3e8-4741-8d78-0c63c8cccf43"),
                new Guid("97a3b1fd-165e-436e-ab13-2adecc97aa67"),
            };
            // LDAP query records with query_type 6, also parsed with the layout of the locked
            // list.
            Guid[] theOldUnchangedPasswordADQueryRuleTypes = new Guid[]
            {
                new Guid("a6ef6c09-dac1-44aa-be76-7cdc2be12345"),
                new Guid("a6ef6c09-dac1-44aa-be76-7cdc2be45545"),
                new Guid("105bc2e4-f0ba-4ea1-adcf-ead9910a9973"),
            };
            // LDAP query records with query_type 255. This is the only family whose RULE_DEF_2
            // criteria text is parsed into attribute names, comparisons, values and a directory
            // path.
            Guid[] theOldGroupMembershipADQueryRuleTypes = new Guid[]
            {
                new Guid("8c12345c-0f3e-41ca-b56a-8d26050ca9af"),
                new Guid("8c55841c-0f3e-41ca-b56a-8d26050ca9af"),
                new Guid("8dfca15a-165c-4716-95e6-e31d87f29f51"),
            };
            // Folder uuid shared by all seven LDAP query families above, used both for new rules
            // and for overwritten ones.
            Guid theOldADQueryType = new Guid("09944134-8CC1-4D16-B4E7-D65D6CB57B8E");
            // Rule types built as OmegaSDKRulePerfTable records under theOldPerfType. Filling
            // their fields is left entirely to ImportATEx.ImportPerf. One entry is the result of
            // the leading-zero padding applied to a short RULE_TYPE string in the loop.
            Guid[] theOldPerfRuleTypes = new Guid[]
            {
                new Guid("fddfd047-e4f2-4871-821c-9b04df94935d"),
                new Guid("8c3bbbe1-e248-4e92-9c8f-b75b0fab9624"),
                new Guid("10cffabe-94aa-4d86-90fe-ce54ff8e4bbb"),
                new Guid("60529651-c7e8-4783-9112-1c7e69aba9fd"),
                new Guid("07986100-f6c2-4c3b-b3c7-de94a60563d0"),
                new Guid("07986101-f6c2-4c3b-b3c7-de94a60563d1"),
                new Guid("07986102-f6c2-4c3b-b3c7-de94a60563d2"),
                new Guid("07986103-f6c2-4c3b-b3c7-de94a60563d3"),
                new Guid("07986104-f6c2-4c3b-b3c7-de94a60563d4"),
                new Guid("07986105-f6c2-4c3b-b3c7-de94a60563d5"),
                new Guid("07986106-f6c2-4c3b-b3c7-de94a60563d6"),
                new Guid("07986107-f6c2-4c3b-b3c7-de94a60563d7"),
                new Guid("07986108-f6c2-4c3b-b3c7-de94a60563d8"),
                new Guid("07986109-f6c2-4c3b-b3c7-de94a60563d9"),
                new Guid("ff9aebbe-99df-4c18-934e-7e47cb0023d3"),
                new Guid("a45b8428-9526-4f6d-a1eb-d7a7d0db0637"),
                new Guid("9a2bf3a2-779d-443f-94f5-02e1ad3151da"),
                new Guid("de72ff4d-b46e-4496-b6c0-5bdf2c8922cb"),
                new Guid("35c9e336-dfdd-4007-af42-45daca35f123"),
                new Guid("fa8a3e8b-03f0-4275-8124-6d455729c921"),
                new Guid("f5000eac-dea2-4e47-a5e4-01e84c42ee72"),
                new Guid("04817fe1-f531-4143-933f-5d30461db756"),
                new Guid("802fb893-c636-4964-9191-9b6da3061d3e"),
                new Guid("94fd94b6-cc5b-46c6-ad57-872af8a1d274"),
                new Guid("727e3ec1-bcf1-40ae-aa96-88157f370e02"),
                new Guid("b4940724-fb93-4514-bae0-2caa9da14eb3"),
                new Guid("2c30f299-6153-46d5-882c-7e96509d98f9"),
                new Guid("3ed9ee78-94a2-4d6a-90e4-5120b9262fab"),
                new Guid("bb8fa360-79bf-4337-83b9-593da00f2240"),
                new Guid("08fdc4f3-f042-40b9-802e-34c67b9b1a68"),
                new Guid("b86095c9-0244-4a9c-85cc-cd7d32937f68"),
                new Guid("7ef367c2-0a9c-42e4-9262-e9e68936ad60"),
                new Guid("e0e92400-d5a3-45ce-b842-367edd7de0a8"),
                new Guid("cc144ef1-aa6a-4c84-83ba-ae29b6aa2df3"),
                new Guid("7e3fa1c7-39d0-4657-b0f4-377f85706408"),
                new Guid("cf25d7a4-d9a3-4f38-826c-c298a0423b84"),
                new Guid("ead72d01-d6ac-48d3-b2b6-e9b071b0003c"),
                new Guid("9d6e9ef1-50c9-4668-8584-5e4de6da16b8"),
                new Guid("4e24b4cd-52a5-420e-93bf-01192045ad14"),
                new Guid("56be6e1f-eafa-4ada-bf5e-1de140edf587"),
                new Guid("209068b2-9428-4861-8af7-59cf5af3f24b"),
                new Guid("074cd6b3-ccb0-4b43-9139-4be437a7f61e"),
                new Guid("26a45abc-3d60-4171-9ecf-f061e8f58e64"),
                new Guid("a1c24837-7f2d-48e0-b3ff-bf63737df66e"),
                new Guid("22d5c998-c37e-4134-8d2a-a6759fdbc104"),
                new Guid("d46a47bc-cd36-4290-8126-b87eaebd7c76"),
                new Guid("ff06893f-f06f-48f5-a085-da55fff181c8"),
                new Guid("c889bda1-999d-47a2-a489-998346e79e7e"),
                new Guid("49a44ee6-de38-4ac2-a384-aa81532d7db5"),
                new Guid("9b0ddcf6-7166-4491-932f-ddc6ff64c0e8"),
                new Guid("33d2c50b-61cc-40ea-b431-1ba36c549993"),
                new Guid("3a651f59-58b5-45bf-a0ff-f5b92c8835e9"),
                new Guid("5f5207ca-0dda-457a-8c57-94631e7c1e74"),
                new Guid("148b4f87-4ad5-4e2e-bc41-2b3b53ea823b"),
                new Guid("747434d6-ebf2-491c-be24-cc8dfafd5291"),
                new Guid("15fc868f-7177-436a-b5a3-09bf90248134"),
                new Guid("0fb8a056-234e-4999-bcd7-2df0b0c341d2"),
                new Guid("ea6d75b9-0b30-4023-8e0a-e1d66646f6fb"),
                new Guid("61e47370-d1b6-4c9d-8af4-4e6aacd30c8f"),
                new Guid("102ebdd5-ceae-49f8-aaff-d3d230f9aff1"),
                new Guid("864e5232-3714-4e30-a30f-357b099ad460"),
                new Guid("f25127cc-1f13-4dfd-a84a-d7f51b0cc68e"),
                new Guid("101a60cc-7a0f-4f4d-a3db-e15827409ad6"),
                new Guid("7d714c7a-3fb8-48e4-9884-9d6a1dbd36fb"),
                new Guid("a6e6306d-0431-41fa-98a9-e5e8e05c36d9"),
                new Guid("07986103-f6c2-4c3b-b3c7-de94a60563d8"),
                new Guid("d4a98b5c-c290-4f95-bf3e-96e225ce2de8"),
                new Guid("5262f607-3211-4d54-a438-53032e4cd654"),
                new Guid("36c79960-fafb-4825-a43b-2aa71225ece3"),
                new Guid("ee91065d-1e26-4118-bc6a-410d276ce9c2"),
                new Guid("121ecdec-74bd-4499-9679-c19314f0121d"),
                new Guid("d93214a9-2330-46db-ae23-d36dd5a9d802"),
                new Guid("7de76dbd-52f2-4ed1-a3ad-4975e925f8c4"),
                new Guid("ddc3247e-dd90-41d9-b87e-baf04bd7c5dd"),
                new Guid("ae072616-1819-43a5-80ac-2b4777b50a47"),
                new Guid("881e9a08-36a9-4867-8a05-e44c521e8127"),
                new Guid("f3fd105b-69d1-497a-a82b-3e5420e5c597"),
                new Guid("3822bb30-fd29-43a3-a6d4-a52135fc20ee"),
                new Guid("efeb8585-844c-474d-821e-607d7dd451c2"),
                new Guid("2b945ca7-b29d-4141-a5ec-47f80b0cb875"),
                new Guid("90a59434-aa8e-4bc8-b629-c71d54ca8c6a"),
                new Guid("d7ada2f9-dfe4-4d8a-afbb-06e6500b2e3b"),
                new Guid("a19bc4f8-62b7-45c0-abd8-817450c76655"),
                new Guid("02d1f215-477e-4677-9f73-666cdd59d358"),
                new Guid("882942fb-ebae-406c-8e0b-36d00c1fb690"),
                new Guid("03c0f32b-512e-49d6-87da-c44222e86e42"),
                new Guid("20f4fa32-4913-43ad-a703-4250c1220e9c"),
                new Guid("29c065a9-88b7-4807-87ac-c78ac1a67ae9"),
                new Guid("868ecc15-70ee-4375-9cbe-4f5eb872b0fb"),
                new Guid("6a2b18ad-7d37-49a0-aceb-f9e6df2bf1aa"),
                new Guid("72f7322f-4104-407f-a41e-007f2d0fc96e"),
                new Guid("cbbe6921-3b48-41d6-b492-8e4b10d7edab"),
                new Guid("91d35591-4339-4c9a-8e7e-006faef914cb"),
                new Guid("d380b549-face-4b1f-820c-192f26558063"),
                new Guid("12c8a493-4816-4355-a8b0-26973121f70b"),
                new Guid("3f0388ff-1e01-466f-bfd9-a1a913d2efcf"),
                new Guid("f9736180-f73d-4306-ad42-033f32c45fc7"),
                new Guid("e067e52d-0bfe-49d8-ae60-bc122422b33f"),
                new Guid("3b5fc8e1-740f-40ff-ae9c-0cd9a1d79c27"),
                new Guid("7ccc22c0-e2cf-429b-b092-ad2c67385987"),
                new Guid("63e66c75-5974-4d46-b792-c901ec403dcb"),
                new Guid("9cd5a4a3-5074-4669-8721-46cb0ed301dc"),
                new Guid("34881deb-775b-44cc-8a7f-1a27c2fdb5c9"),
                new Guid("86626e37-3dd9-46e9-8437-54acdb4cd11c"),
                new Guid("14f94da6-cad5-4e6b-8c7e-c87561649250"),
                new Guid("53e880dd-0298-4726-b75c-231df2d0fcc9"),
                new Guid("af9c0c61-bb91-45d1-bbcf-f27713ff9e78"),
            };
            // Folder uuid for performance rules, set on creation and on overwrite.
            Guid theOldPerfType = new Guid("ec591ae1-ebf1-42a8-83a5-bd55bedce02a");
            // Rule types that are never turned into records. Through theNewPerfRuleTypes their
            // names are only collected in the summary's down list.
            Guid[] theOldServiceRuleTypes = new Guid[]
            {
                new Guid("50d38303-9fb1-49d3-8eb9-1e2407a7038a"),
                new Guid("7f196955-9593-493c-979b-04ad318ae39c"),
                new Guid("ce3c3bfe-5c7d-49c4-bbff-91e08474ba71"),
                new Guid("154dc917-07a2-4c46-ab52-7ecc7007dce6"),
                new Guid("e13a0b29-a3a0-4fc8-ba89-7e788047626d"),
                new Guid("7c87b107-f8a8-44d7-a4d1-05cba25a646c"),
                new Guid("f89514a8-4a1e-4fe0-9136-a7520b646324"),
                new Guid("da8ad5fe-956e-4e9d-b085-95b97056971a"),
                new Guid("5cf9dfa3-5abd-4418-b83e-7b3b70b14e5e"),
                new Guid("a5e12438-e304-43e4-aa61-2dbf8304173b"),
                new Guid("26ae9769-c470-4b91-9e30-cbe4a285ec15"),
                new Guid("87a1c63f-edaf-4dac-99a0-6047ad82381e"),
                new Guid("0eabffb1-5092-4afb-9211-2cbb125ee0bb"),
                new Guid("43634d32-c85b-4289-b60c-210f7952c91d"),
                new Guid("f20acbd3-2da8-42e6-8ca4-cd5d0d9a9711"),
                new Guid("52a400e6-d72b-46aa-9ec0-4afff4c054d3"),
                new Guid("55b65c54-3d03-40f7-8c73-c6ca50b0cfbe"),
                new Guid("77f6f4f3-0415-4fbf-b813-e193fd647c4c"),
                new Guid("522a457d-c90a-45d1-8188-0ebe5ce9cc4e"),
                new Guid("e5cb433a-b385-40ec-94cd-1a16ebbb3b64"),
                new Guid("a0b4cbf2-7e24-48de-9eec-5fabb1772a52"),
                new Guid("141848af-fb9f-41c4-8d89-a9df7aaa98b0"),
                new Guid("71e489c6-9731-4901-9c7f-c64aece76499"),
                new Guid("e82bb263-47df-41ae-8324-d9d51ae84b35"),
                new Guid("ce8d8941-8820-41bf-ad1a-94d14ca9ce9d"),
                new Guid("0ce12eec-ba09-46ac-90d3-fc73ba6f53bd"),
                new Guid("fbde7cee-7b2c-435e-807c-7e9405ecfe4b"),
                new Guid("b5a16d34-0c00-4aa8-9687-6c6060069737"),
                new Guid("1449c04b-13bd-4534-b680-74347ace3164"),
            };
            // Rule types built as OmegaSDKRuleServiceTable records under theOldRDPServiceType,
            // filled by ImportATEx.ImportService.
            Guid[] theOldRDPServiceRuleTypes = new Guid[]
            {
                new Guid("fbac603c-db36-46f5-950c-2cc2f4cad353"),
                new Guid("42ab599e-f7ed-43ee-9460-be601a3bc017"),
                new Guid("c56decb7-4408-431d-94f8-cc86c05acf3e"),
                new Guid("c56decb7-4508-431d-94f8-cc86c05acf3e"),
                new Guid("c56decb7-4408-471d-94f8-cc86c05acf3e"),
                new Guid("c56decb7-4408-431d-94f8-cc86c05acf6e"),
                new Guid("c16decb7-4408-431d-94f8-cc86c05acf3e"),
                new Guid("c56decb7-2234-431d-94f8-cc86c05acf3e"),
                new Guid("c56decb7-9999-431d-94f8-cc86c05acf3e"),
                new Guid("c56decb7-4408-431d-00f8-cc86c05acf3e"),
                new Guid("d8635e68-2189-4b91-95ae-9503025ca1cf"),
                new Guid("d0785195-4b02-47ab-8b02-b3c2bc32deeb"),
                new Guid("67d6bab3-ae1a-4d76-8ccb-526f3105a266"),
                new Guid("2595f073-9dfb-4a60-acfd-873ddd819321"),
                new Guid("5669a6ea-9f63-42c3-b653-5e01d2f3784f"),
                new Guid("300a65d6-76a4-4fae-986a-bbdc8eb6e083"),
                new Guid("6d89c51f-ed55-48b3-8bcf-649219d8cdc6"),
                new Guid("7e069c90-a2e8-4bbc-9858-54e769b25e83"),
                new Guid("a27d4fe6-4d1e-4ec5-9ace-95243b271bbf"),
                new Guid("42e12fb4-5f27-40c6-b998-d16b9f5d17f8"),
                new Guid("64fa02fa-a219-4252-af13-dfde84db43da"),
                new Guid("778bbe4e-c0b2-47ec-9de5-84cc3f899dc0"),
                new Guid("b1434aa0-3324-4a2d-a5c2-b800dcdf1400"),
                new Guid("83c1a5cd-3be8-4138-8968-f7c2116cca4e"),
                new Guid("b2f86403-43b9-4aae-b04e-7a8f7f7f6aa2"),
                new Guid("27fe613a-b1c7-4e5c-be8b-3f1db1729238"),
                new Guid("b36023c0-c4ea-40f3-9ca8-ab2fabb6aad3"),
                new Guid("d7a448f2-1815-4e62-bf6a-6cf4c84b8010"),
                new Guid("7ee824bb-3907-4aab-9868-d4fcd1fc1d71"),
                new Guid("67032536-1806-4cb9-8842-49bb4c754539"),
                new Guid("54818ddf-3f2c-4b18-8209-c1bba9f22a2d"),
                new Guid("854d9f2f-f15f-4d83-9779-d9de11c05c23"),
                new Guid("c5612def-c9c1-423f-a8a7-abb604b1565d"),
            };
            // Folder uuid for the service rules of the previous list.
            Guid theOldRDPServiceType = new Guid("f3c82aa3-fbf9-491b-8060-e448fa2486c5");
            // A single rule type, compared with == rather than searched in a list. It is built as
            // OmegaSDKRulePSTable and filled by ImportATEx.ImportPS.
            Guid theOldPSType = new Guid("9555e9d5-8deb-480a-80c1-fb44b9bc10b3");
            // Folder uuid for the PS rule type, used on creation and on overwrite.
            Guid theOldPSFolderUuid = new Guid("e2b07422-49dc-4617-bbfe-5682a42ee4db");
            // Rule types that, like theOldServiceRuleTypes, are never imported. Their names are
            // only added to the summary's eventlog list.
            Guid[] theNewAllEventLogRuleTypes = new Guid[]
            {
                new Guid("e451ab57-a101-4b9a-8f44-e967e03e815d"),
                new Guid("e451ab57-a102-4b9a-8f44-e967e03e815d"),
                new Guid("e451ab57-a103-4b9a-8f44-e967e03e815d"),
                new Guid("e451ab57-a104-4b9a-8f44-e967e03e815d"),
                new Guid("e451ab57-a105-4b9a-8f44-e967e03e815d"),
                new Guid("e451ab57-a106-4b9a-8f44-e967e03e815d"),
                new Guid("e451ab57-a107-4b9a-8f44-e967e03e815d"),
                new Guid("e451ab57-a108-4b9a-8f44-e967e03e815d"),
                new Guid("e451ab57-a109-4b9a-8f44-e967e03e815d"),
                new Guid("e451ab57-a111-4b9a-8f44-e967e03e815d"),
                new Guid("e451ab57-a222-4b9a-8f44-e967e03e815d"),
                new Guid("e451ab57-a333-4b9a-8f44-e967e03e815d"),
                new Guid("e451ab57-a444-4b9a-8f44-e967e03e815d"),
                new Guid("e451ab57-a555-4b9a-8f44-e967e03e815d"),
                new Guid("e451ab57-a666-4b9a-8f44-e967e03e815d"),
                new Guid("e451ab57-a777-4b9a-8f44-e967e03e815d"),
                new Guid("e451ab57-a999-4b9a-8f44-e967e03e815d"),
                new Guid("e451ab57-a577-4b9a-8f55-e967e03e815d"),
                new Guid("e451ab57-a577-4b9a-8f66-e967e03e815d"),
                new Guid("e451ab57-a577-4b9a-8f77-e967e03e815d"),
                new Guid("e451ab57-a577-4b9a-8f88-e967e03e815d"),
                new Guid("e451ab57-a577-4b9a-8f99-e967e03e815d"),
                new Guid("e666ab57-a577-4b9a-8f44-e967e03e815d"),
                new Guid("e777ab57-a577-4b9a-8f44-e967e03e815d"),
                new Guid("e888ab57-a577-4b9a-8f44-e967e03e815d"),
                new Guid("e451ab57-a577-4b9a-8f44-e967e03e111d"),
                new Guid("e451ab57-a577-4b9a-8f44-e967e03e222d"),
                new Guid("e451ab57-a577-4b9a-8f44-e967e03e333d"),
                new Guid("e451ab57-a577-4b9a-8f44-e967e03e444d"),
                new Guid("e451ab57-a577-4b9a-8f44-e967e03e555d"),
                new Guid("e451ab57-a577-4b9a-8f44-e967e03e666d"),
                new Guid("e451ab57-a577-4b9a-8f44-e967e03e777d"),
                new Guid("e451ab57-a577-4b9a-8f44-e967e03e888d"),
                new Guid("e451ab57-a577-4b9a-8f44-e967e03e999d"),
                new Guid("e451ab57-a577-4b9a-8f44-e111e03e815d"),
                new Guid("e451ab57-a577-4b9a-8f44-e222e03e815d"),
                new Guid("e451ab57-a577-4b9a-8f44-e333e03e815d"),
                new Guid("e451ab57-a577-4b9a-8f44-e444e03e815d"),
                new Guid("e451ab57-a577-4b9a-8f44-e555e03e815d"),
                new Guid("e451ab57-a577-4b9a-8f44-e666e03e815d"),
                new Guid("7a4d9d44-08e7-40e2-b2c1-7c8e383fb92a"),
                new Guid("be968bae-de4c-4422-b4da-349e107bf0e4"),
                new Guid("37e0839d-b9fb-4317-bac3-637fde23512f"),
                new Guid("a317c3a5-bb2a-4b58-a2f4-a2041e2c9210"),
                new Guid("1d352919-1c84-47e3-8d95-97839858dddd"),
                new Guid("18dbaf20-d629-4bd6-9f62-e91da96c3885"),
                new Guid("a38d84fd-805b-4605-92dc-c5f31d0ae93f"),
                new Guid("f016a29b-f5ce-4a21-a3e8-61f0def959ad"),
                new Guid("63365905-9b7e-4dba-acbc-7a7fb2b7c7b2"),
                new Guid("e451ab57-a577-4b9a-8f44-e777e03e815d"),
                new Guid("e451ab57-a577-4b9a-8f44-e888e03e815d"),
                new Guid("587b19f6-59ac-4fd2-ab52-002d1f20f8c1"),
                new Guid("9028139a-5281-420e-b791-e17c40e6de7e"),
                new Guid("c2acd7f6-fcd7-4cd5-99fd-78077f95c8fe"),
                new Guid("3890ba4b-bfff-426e-a3e9-c04002abc7c8"),
                new Guid("cfe39c67-5643-4193-8b00-14a9e2a4ea16"),
                new Guid("4f310712-1395-489a-8e31-5d1216948df4"),
                new Guid("7018db54-a141-4bd1-89dd-10e0ac26116f"),
                new Guid("0ed2f8d7-9c4e-4d59-81b9-4d3e956e389d"),
                new Guid("c40064a4-0169-4f42-a463-53b1a61e5826"),
                new Guid("4624018c-3c92-420a-8df7-70aa2a956252"),
                new Guid("514c6565-4ae4-4438-a46c-0baf085ad0d2"),
                new Guid("0643369d-f4c2-45de-8eb5-c82bf509d3a5"),
                new Guid("cd278db1-4af7-444c-b758-3d21b10bffb8"),
                new Guid("a6913988-318f-478f-9e1b-209b3f040d58"),
                new Guid("89675dcb-27a1-4b11-9a1f-f35fa3cde065"),
                new Guid("c7ba1772-1e38-435c-bd40-2b7218e29e09"),
                new Guid("e5fcc554-0c38-42d5-8f6d-569631394e32"),
                new Guid("17490125-1035-4185-8b4b-86e1034f815d"),
                new Guid("4942e8b6-c4eb-4109-8bd2-be7befc57522"),
                new Guid("f78bc806-4d54-44f2-b6a1-e5dcffc49a14"),
                new Guid("ef54a801-6e62-48c9-933d-749936c1e708"),
                new Guid("760f9e02-07a6-476e-a17c-894059d16135"),
                new Guid("856d354e-738f-474a-908e-efd6f18d7c4b"),
                new Guid("b665c8b3-1e65-41c7-87e5-f700113a0406"),
                new Guid("83c797e8-b4d2-40b9-80bf-a8475a07b0a3"),
                new Guid("60db0660-3128-44fa-b887-4a4feee1b3c0"),
                new Guid("b216305e-bda5-4274-85f0-3decd9c851c7"),
                new Guid("916c8cc0-8e4c-417b-aae7-30162243d8fe"),
                new Guid("5f7e2932-a828-4022-96ce-6dd411559450"),
                new Guid("fbded2a3-17c4-40f4-9057-68e5ff16022e"),
                new Guid("97ddd17d-dc5c-4be9-8e2a-57fb0cacd4fc"),
                new Guid("40ce71aa-bc91-4044-b5f3-3e40c1b8c521"),
                new Guid("8f0f0a7f-0701-4a03-bd29-f5754ec7ba32"),
                new Guid("e24c2d17-32ed-4b24-9db8-121ca387372f"),
                new Guid("c1689716-90b2-4c5f-acc9-cefd59163263"),
                new Guid("647563c7-6454-430d-b90e-e7fff1f44520"),
                new Guid("a7f51e35-9f7f-4117-9865-474114959943"),
                new Guid("7b020348-3543-44a3-be79-4b300b1d7c59"),
                new Guid("f1b0c373-7c15-49ad-bdf0-fb333607463c"),
                new Guid("41673ba1-533b-4f64-8bda-9dc27911060e"),
                new Guid("6c51867b-650f-4f6c-bb66-e57e0a640823"),
                new Guid("c71f70f0-83eb-4bfd-bfb8-9cd8498d66ab"),
                new Guid("8da39cc7-ddf5-4fb6-9038-b78b45d107dd"),
                new Guid("c8ac6855-19d6-400d-a18a-ea3f227e84e8"),
                new Guid("0d8bb5b1-68e6-4210-aabd-8514cfe1c167"),
                new Guid("9c380694-c988-4a0e-9a59-107c3aacb845"),
                new Guid("fe68b3b3-282f-4af2-886d-16abeb5f3b32"),
                new Guid("21336fa9-3b12-4d34-a595-7ec29f39eb68"),
                new Guid("2267259b-bc6e-4d00-ad57-086ce4bff0c8"),
                new Guid("4f8eb81a-c2f5-41a9-b84f-069f163781b6"),
                new Guid("48aaf30d-eba3-4661-a909-f1e14e3f0c94"),
                new Guid("2ccea493-14db-4007-8dca-f6cca735672a"),
                new Guid("cd952da3-1e83-468b-b308-e758a2cc7d07"),
                new Guid("10f31524-65f3-414a-bd2d-5dbb05ba270b"),
                new Guid("98974cc1-878c-4d34-82d8-463afbb0b7a2"),
                new Guid("982f30a3-9cef-4326-9657-8cab9cbea6c8"),
                new Guid("a86e3ab8-85f8-4f9b-9aa2-ed0ac53aeee3"),
                new Guid("7bde7e43-4a76-499a-a71b-f9b60bcb810b"),
                new Guid("071a3a7d-e813-48fa-bcd8-b337aa08316e"),
                new Guid("f69e5e40-d420-4365-b3d0-b4ed4312264c"),
                new Guid("79104aff-63f2-406c-a6ab-99e0ed77cc90"),
                new Guid("8daac76f-5136-4517-bb89-523862b9c0b9"),
                new Guid("28f764a4-88b5-4a70-8a79-efdd03acdbcb"),
                new Guid("7c2a8c14-0b41-4bd5-9d82-b674112aa33a"),
                new Guid("10ab8698-b75a-4c35-adf0-94a2eb4f10b9"),
                new Guid("d155cb0c-573d-4cf4-8c81-ab3d380b64a7"),
                new Guid("f191adca-1cd9-49db-a051-439b270931fe"),
                new Guid("7517113e-7cea-4682-92b7-56a51082c4f0"),
                new Guid("11748149-c144-42b2-8081-5172001d6dda"),
                new Guid("2d48cb41-4278-4b95-a49a-ec2b1ba27fe8"),
                new Guid("59c2089a-5e38-4e8b-b0a6-414eec3f92df"),
                new Guid("c719bc43-3930-49ec-a333-93e42f9d89a0"),
                new Guid("d48158c1-3b51-4299-b840-166f526b4f1a"),
                new Guid("33a5033a-2c94-469f-899e-9bb72acee347"),
                new Guid("9d2674b7-466f-4db0-8453-73b726801364"),
                new Guid("ca1ba670-cb86-4b68-b7e4-3cea9d01c9e7"),
                new Guid("cf7704b2-95d7-4e25-a3c9-1a067e7b1496"),
                new Guid("2634bb08-8852-47ca-9a28-9553df26a715"),
                new Guid("d064398e-f1a6-404f-9cab-e180f80355d1"),
                new Guid("aa316831-904e-41dd-a768-819ad7aa078d"),
                new Guid("c389f4bf-6e14-4daa-8bd7-836e8802ef78"),
                new Guid("9cda3f41-39cc-46aa-9651-eaf842827268"),
                new Guid("9b73e095-dc09-413b-8dd8-66b957b141d2"),
                new Guid("09317090-524c-4a42-ad50-0478ddd7d8a6"),
                new Guid("e9cb5da3-a191-46b3-b9f0-f72c9776d351"),
                new Guid("8361195e-2a0c-4e4b-ad54-514a1bfc95a6"),
                new Guid("cf9dec56-2d42-420a-ae3e-78db06648cc9"),
                new Guid("e5e84cde-ddcc-4a9c-b2bf-6c920abb74c1"),
                new Guid("0f561dad-c6a9-4415-8eb8-5a78ee7a452b"),
                new Guid("84619878-6dfb-4096-8f22-7234cf106313"),
                new Guid("5767d913-4eac-4468-b2e8-01384cd5d484"),
                new Guid("d4888f89-0eb8-42f4-a586-c53b37532d07"),
                new Guid("283f80b9-87ea-4a79-997e-ee35af736083"),
                new Guid("58d75922-e060-4f22-9081-a1d300a6ab8e"),
                new Guid("65e946de-769f-4908-b659-e278607e7633"),
                new Guid("071ccf9b-b0b8-4261-a731-0fcc4981df0d"),
                new Guid("53d18fac-b918-42e6-85f6-9e446aa80be3"),
                new Guid("4bffc94c-a4da-41f1-a209-4040d75d9aea"),
                new Guid("9f970f4a-01b8-4476-bfcd-f1dd5d3f7485"),
                new Guid("a97bb272-b1ba-4732-8527-38eb08377b2f"),
                new Guid("335bfc8b-de84-4345-9d3d-ff508a137e5c"),
                new Guid("d34f86e5-bbd1-4ad6-a68b-075e2c2a0ba4"),
                new Guid("78fdabb8-f4ac-4e04-8026-fba0c8962297"),
                new Guid("472f40ce-619a-4653-8e1e-86b6447a1a6f"),
                new Guid("53cef904-2811-400f-b291-e2bc6fb5233f"),
                new Guid("9220fa4b-a75e-4f32-93c4-3645539556cf"),
                new Guid("9ee1b330-489b-4869-9cb9-b4b11e9813a9"),
                new Guid("a861ebcd-3941-49db-ae74-ef4bbee46780"),
                new Guid("03bb9b04-86a6-433d-8022-71de09d38d2f"),
                new Guid("c4d432e7-3e03-4afa-a662-fb542c429f19"),
                new Guid("dbc958e4-9457-4b32-a551-b992c7999f0e"),
                new Guid("4b27a681-9282-4d08-a9f8-b1eef7ecd691"),
                new Guid("d2ecad68-ca1a-4d08-9c41-a75223a329df"),
                new Guid("304f8d61-a1c0-4319-aa06-e1006739198a"),
                new Guid("78da402e-076a-4952-9180-720606e481ac"),
                new Guid("bca8e3d9-e9e9-4d1a-bcfd-6bb174853af3"),
                new Guid("5b6021ee-a660-4b5e-ade5-b62fd205a541"),
                new Guid("c4425635-0149-4b86-aa0a-9cd5442bd44c"),
                new Guid("92aececf-38d3-4835-be0e-b000c4c67153"),
                new Guid("52e19a43-86a6-4058-a4cb-6a8255ec7ac1"),
                new Guid("3e582746-2919-4780-b89e-7f7f24b2ef5c"),
                new Guid("87ce51e9-eea5-4576-acb5-aacaec1448ae"),
            };
            #endregion

            // Summary shared by the whole run. It holds the counters (excluded, skipped, failed,
            // added, updated), the down and eventlog name lists, the definedRules and
            // dictOld2NewRules maps, and one gso entry per processed rule. It is declared outside
            // the try so the finally block can publish it even after a failure.
            ImportBKUSummary tBku = new ImportBKUSummary();

            // The outer try only catches what escapes the per-row handlers, such as errors from
            // ReadXml, creating the context or the name seeding, and turns them into a false
            // result.
            try
            {
                log.InfoFormat("Reading Pelvatra for Active Directory Rules...");

                // Counts rows that reached the type-specific parsing stage, including rows that
                // then failed. It feeds only the closing log message.
                int iIndex = 0;

                // One context serves the whole import: rule lookups, additions and the per-row
                // SaveChanges all go through it, and it is disposed when the loop ends.
                using (RenvaRixContext db = ObleNia.PelvatraOmegaforActiveDirectory_COPIA.GetDbContext())
                {
                    // Seeds definedRules with every existing rule name, keyed by its upper-case
                    // form; e.g. "Disk_Free" is stored under "DISK_FREE". Names that differ only
                    // in case collapse to one key, and the last one read wins.
                    db.omegasdkrules.Select(m => m.name).ToList().ForEach(m => tBku.definedRules[m.ToUpper()] = m);

                    // Union of the service and event-log lists. A type in it is reported and
                    // dropped before any table work, so such rules are listed even when overwrite
                    // is off or the name already exists.
                    List<Guid> theNewPingRuleTypesWithFolder = new List<Guid>();
                    theNewPingRuleTypesWithFolder.AddRange(theOldServiceRuleTypes);
                    theNewPingRuleTypesWithFolder.AddRange(theNewAllEventLogRuleTypes);
                    Guid[] theNewPerfRuleTypes = theNewPingRuleTypesWithFolder.ToArray<Guid>();

                    // Shared across iterations and passed by ref to GetATFolderName, so whatever
                    // that method stores for one rule type is available to later rows.
                    Dictionary<Guid, string> dictFolderUuid2Path = new Dictionary<Guid, string>();

                    // ReadXml receives the file path, the suffix, "NAME" as key column and the
                    // summary's dictOld2NewRules map. Each yielded RSCache carries one exported
                    // row in dictCol2Val together with its source uuid.
                    foreach (RSCache tCache in RSCache.ReadXml(xmlPath, suffix, "NAME", tBku.dictOld2NewRules))
                    {
                        // The rule name comes straight from the NAME column and is used for
                        // filtering, the lookup of an existing rule, the name of a new rule and
                        // every log line.
                        string sName = tCache.dictCol2Val["NAME"];
                        string sOrgName = sName;

                        // Filter
                        bool? bNoImportRule = explictObjects == null ? (bool?)null : explictObjects.Any(m => string.Compare(m, sName, true) == 0);

                        // A name in implicitObjects (case-insensitive) is forced to import
                        // whatever explictObjects says. The flag is kept because such a rule is
                        // later skipped whenever it already exists, even with bOverwrite set.
                        bool bImplictyObject = implicitObjects == null ? false : implicitObjects.Any(m => string.Compare(m, sName, true) == 0);
                        if (bImplictyObject)
                        {
                            bNoImportRule = true;
                        }

                        // bNoImportRule has three values. It is null when no explicit list was
                        // given, true when the name is in that list or forced by implicitObjects,
                        // and false when a list was given without the name. Only false drops the
                        // row here; e.g. a list {"A"} and a row "B" give false, and the log shows
                        // "IGNORED - B".
                        if (bNoImportRule == false)
                        {
                            tBku.excluded++;

                            log.InfoFormat("IGNORED - {0}", sName);

                            continue;
                        }

                        // Only a null flag reaches this test, because true bypasses it. The row is
                        // excluded when its uuid is in excludeUuids and usedRuleNames is given but
                        // lacks the name, ignoring case. A null excludeUuids makes the lifted
                        // comparison null >= 0 false, and a null usedRuleNames also keeps the row.
                        if (bNoImportRule != true && excludeUuids?.IndexOf(tCache.uuid) >= 0 && usedRuleNames != null && !usedRuleNames.Any(m => string.Compare(m, sOrgName, true) == 0))
                        {
                            tBku.excluded++;

                            log.InfoFormat("EXCLUDED - {0}", sName);

                            continue;
                        }

                        // Stays Guid.Empty only until a type branch below assigns it. Every path
                        // that reaches FillRuleBaseInfo sets it, and the others leave through
                        // continue.
                        Guid theFolderUuid = Guid.Empty;

                        // Get RuleType
                        string sRuleType = tCache.dictCol2Val.GetStringValue("RULE_TYPE");
                        // Three known RULE_TYPE strings are one hex digit short of a GUID. Padding
                        // turns them into 32-digit values found in the lists above: two gain a
                        // trailing 0 and land in theOldLockedADQueryRuleTypes, and one gains a
                        // leading 0 and lands in theOldPerfRuleTypes. Without it, Guid.Parse would
                        // reject them and the rows would be counted as excluded.
                        if (sRuleType == "bf3066fb-044b-476c-4c4a-7b6adbb12ef")
                        {
                            sRuleType += "0";
                        }
                        else if (sRuleType == "4817fe1-f531-4143-933f-5d30461db756")
                        {
                            sRuleType = "0" + sRuleType;
                        }
                        else if (sRuleType == "bf3066fb-044b-476c-8c8a-7b6adbb12ef")
                        {
                            sRuleType += "0";
                        }

                        Guid ruleType;
                        // A parse failure, whether from an empty or a malformed value, counts the
                        // row as excluded rather than failed and moves on to the next row.
                        try
                        {
                            ruleType = Guid.Parse(sRuleType);
                        }
                        catch
                        {
                            tBku.excluded++;

                            log.InfoFormat("EXCLUDED - {0} (Bad Rule Type UUID: {1})", sName, sRuleType);

                            continue;
                        }

                        // Service and event-log types stop here. The name is recorded in down or
                        // eventlog for the summary, and no record is created or changed.
                        if (theNewPerfRuleTypes.Any(m => m == ruleType))
                        {
                            if (theOldServiceRuleTypes.Any(m => m == ruleType))
                            {
                                // The service list is checked first. A type in both lists would
                                // therefore be reported as down only.
                                tBku.down.Add(sName);
                            }
                            else if (theNewAllEventLogRuleTypes.Any(m => m == ruleType))
                            {
                                tBku.eventlog.Add(sName);
                            }
                            else
                            {
                                tBku.skipped++;

                                log.WarnFormat("SKIPPED - {0} (Migration Not Supported)", sName);
                            }

                            continue;
                        }

                        OmegaSDKRuleTable theRule = db.GetRuleByName(sName);
                        // An existing rule is left untouched when overwrite is off, and also for
                        // implicit objects even with overwrite on. In both cases the skipped
                        // counter rises.
                        if ((theRule != null) && ((bOverwrite == false) || (bImplictyObject == true)))
                        {
                            tBku.skipped++;

                            log.InfoFormat("SKIPPED - {0} (Existing)", sName);

                            continue;
                        }

                        // From here theRule is either a fresh entity that is not yet added to the
                        // context (bIsNew), or the instance GetRuleByName returned, which is
                        // changed in place.
                        bool bIsNew = theRule == null;
                        if (bIsNew)
                        {
                            // For new rules, the first list containing ruleType decides the table
                            // class, the folder and a fresh uuid. LDAP families also get their
                            // query_type code here; e.g. a type in theOldDisabledADQueryRuleTypes
                            // yields query_type 3 under theOldADQueryType.
                            if (theOldADQueryRuleTypes.Any(m => m == ruleType))
                            {
                                theRule = new OmegaSDKRuleDNSTable() { uuid = Guid.NewGuid(), name = sName };
                                theFolderUuid = theOldADQueryFolderUuid;
                            }
                            else if (theOldADRuleTypes.Any(m => m == ruleType))
                            {
                                theRule = new OmegaSDKRuleActiveDirectoryTable() { uuid = Guid.NewGuid(), name = sName };
                                theFolderUuid = theOldADFolderUuid;
                            }
                            else if (theOldResourceRuleTypes.Any(m => m == ruleType))
                            {
                                theRule = new OmegaSDKRuleLDAPQueryTable() { uuid = Guid.NewGuid(), name = sName, query_type = 2 };
                                theFolderUuid = theOldADQueryType;
                            }
                            else if (theOldLockedADQueryRuleTypes.Any(m => m == ruleType))
                            {
                                theRule = new OmegaSDKRuleLDAPQueryTable() { uuid = Guid.NewGuid(), name = sName, query_type = 1 };
                                theFolderUuid = theOldADQueryType;
                            }
                            else if (theOldDisabledADQueryRuleTypes.Any(m => m == ruleType))
                            {
                                theRule = new OmegaSDKRuleLDAPQueryTable() { uuid = Guid.NewGuid(), name = sName, query_type = 3 };
                                theFolderUuid = theOldADQueryType;
                            }
                            else if (theOldBadPasswordADQueryRuleTypes.Any(m => m == ruleType))
                            {
                                theRule = new OmegaSDKRuleLDAPQueryTable() { uuid = Guid.NewGuid(), name = sName, query_type = 4 };
                                theFolderUuid = theOldADQueryType;
                            }
                            else if (theOldCreatedADQueryRuleTypes.Any(m => m == ruleType))
                            {
                                theRule = new OmegaSDKRuleLDAPQueryTable() { uuid = Guid.NewGuid(), name = sName, query_type = 5 };
                                theFolderUuid = theOldADQueryType;
                            }
                            else if (theOldUnchangedPasswordADQueryRuleTypes.Any(m => m == ruleType))
                            {
                                theRule = new OmegaSDKRuleLDAPQueryTable() { uuid = Guid.NewGuid(), name = sName, query_type = 6 };
                                theFolderUuid = theOldADQueryType;
                            }
                            else if (theOldGroupMembershipADQueryRuleTypes.Any(m => m == ruleType))
                            {
                                theRule = new OmegaSDKRuleLDAPQueryTable() { uuid = Guid.NewGuid(), name = sName, query_type = 255 };
                                theFolderUuid = theOldADQueryType;
                            }
                            else if (theOldPerfRuleTypes.Any(m => m == ruleType))
                            {
                                // Performance, service and PS rules get only uuid, name and folder
                                // here. ImportATEx fills everything else later.
                                theRule = new OmegaSDKRulePerfTable() { uuid = Guid.NewGuid(), name = sName };
                                theFolderUuid = theOldPerfType;
                            }
                            else if (theOldRDPServiceRuleTypes.Any(m => m == ruleType))
                            {
                                theRule = new OmegaSDKRuleServiceTable() { uuid = Guid.NewGuid(), name = sName };
                                theFolderUuid = theOldRDPServiceType;
                            }
                            else if (ruleType == theOldPSType)
                            {
                                theRule = new OmegaSDKRulePSTable() { uuid = Guid.NewGuid(), name = sName };
                                theFolderUuid = theOldPSFolderUuid;
                            }
                            else
                            {
                                // A type found in none of the lists is logged and dropped without
                                // touching any counter.
                                log.ErrorFormat("Unknown Pelvatra for Active Directory Rule Type ({0})", ruleType);
                                continue;
                            }
                        }
                        else
                        {
                            // An existing rule is overwritten only when its stored class matches
                            // the class this type would create. Otherwise the row is logged as
                            // skipped, no counter changes, and the stored rule stays as it was.
                            if (theOldADQueryRuleTypes.Any(m => m == ruleType))
                            {
                                if (!(theRule is OmegaSDKRuleDNSTable))
                                {
                                    log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", sName);
                                    continue;
                                }
                                theFolderUuid = theOldADQueryFolderUuid;
                            }
                            else if (theOldADRuleTypes.Any(m => m == ruleType))
                            {
                                if (!(theRule is OmegaSDKRuleActiveDirectoryTable))
                                {
                                    log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", sName);
                                    continue;
                                }
                                theFolderUuid = theOldADFolderUuid;
                            }
                            else if (theOldLockedADQueryRuleTypes.Any(m => m == ruleType) ||
                                     theOldResourceRuleTypes.Any(m => m == ruleType) ||
                                     theOldDisabledADQueryRuleTypes.Any(m => m == ruleType) ||
                                     theOldBadPasswordADQueryRuleTypes.Any(m => m == ruleType) ||
                                     theOldCreatedADQueryRuleTypes.Any(m => m == ruleType) ||
                                     theOldUnchangedPasswordADQueryRuleTypes.Any(m => m == ruleType) ||
                                     theOldGroupMembershipADQueryRuleTypes.Any(m => m == ruleType))
                            {
                                // All seven LDAP families accept any OmegaSDKRuleLDAPQueryTable.
                                // The parsing branches below reassign query_type, so an
                                // overwritten rule ends with the code for its new type.
                                if (!(theRule is OmegaSDKRuleLDAPQueryTable))
                                {
                                    log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", sName);
                                    continue;
                                }
                                theFolderUuid = theOldADQueryType;
                            }
                            else if (theOldPerfRuleTypes.Any(m => m == ruleType))
                            {
                                if (!(theRule is OmegaSDKRulePerfTable))
                                {
                                    log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", sName);
                                    continue;
                                }
                                theFolderUuid = theOldPerfType;
                            }
                            else if (theOldRDPServiceRuleTypes.Any(m => m == ruleType))
                            {
                                if (!(theRule is OmegaSDKRuleServiceTable))
                                {
                                    log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", sName);
                                    continue;
                                }
                                theFolderUuid = theOldRDPServiceType;
                            }
                            else if (ruleType == theOldPSType)
                            {
                                if (!(theRule is OmegaSDKRulePSTable))
                                {
                                    log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", sName);
                                    continue;
                                }
                                theFolderUuid = theOldPSFolderUuid;
                            }
                            else
                            {
                                // Same fallback as for new rules: unknown types are logged and
                                // left out of every counter.
                                log.ErrorFormat("Unknown Pelvatra for Exchange Rule Type ({0})", ruleType);
                                continue;
                            }
                        }

                        // Called before the rule is filled. Its result is only stored in the gso
                        // entry as AT_top_folderPath.
                        string sTopFolderPath = GetATFolderName(ruleType, ref dictFolderUuid2Path);
                        // Fills theRule from the row using the chosen folder uuid. It runs before
                        // the type-specific parsing, so any field set by both ends with the value
                        // assigned below.
                        tCache.FillRuleBaseInfo(theRule, theFolderUuid);

                        // Set when a group-membership rule has several criteria lines or an
                        // unsupported comparison. It only triggers a warning once the record is
                        // ready.
                        bool bHasComplexity = false;

                        // Any exception in the type-specific parsing, including the "Bad
                        // Definition" thrown when an ImportATEx helper returns false, lands in the
                        // catch below and marks the row as failed.
                        try
                        {
                            if (theOldPerfRuleTypes.Any(m => m == ruleType))
                            {
                                // The helper receives the row, the rule and the shared context. A
                                // false return is turned into an exception, so it is counted like
                                // any other parsing failure.
                                if (!ImportATEx.ImportPerf(tCache, theRule, db))
                                {
                                    throw new MyUserException("Bad Definition");
                                }
                            }
                            else if (theOldRDPServiceRuleTypes.Any(m => m == ruleType))
                            {
                                if (!ImportATEx.ImportService(tCache, theRule, db))
                                {
                                    throw new MyUserException("Bad Definition");
                                }
                            }
                            else if (ruleType == theOldPSType)
                            {
                                if (!ImportATEx.ImportPS(tCache, theRule, db))
                                {
                                    throw new MyUserException("Bad Definition");
                                }
                            }
                            else
                            {
                                if (theOldADQueryRuleTypes.Any(m => m == ruleType))
                                {
                                    // theRule is a DNS table here, because both the creation
                                    // branch and the overwrite branch required that class for this
                                    // type list.
                                    OmegaSDKRuleDNSTable theDnsQuery = theRule as OmegaSDKRuleDNSTable;
                                    string sRuleDef1 = tCache.dictCol2Val.GetStringValue("RULE_DEF_1");
                                    if (!string.IsNullOrEmpty(sRuleDef1))
                                    {
                                        // RULE_DEF_1 is split on tabs and each field is trimmed;
                                        // e.g. "a\t b \tc" becomes ["a","b","c"]. The field
                                        // numbers used below are indexes into this array.
                                        string[] tRuleDefs = Array.ConvertAll(sRuleDef1.Split('\t'), p => p.Trim()).ToArray();
                                        // Only six- or eleven-field definitions are read. Any
                                        // other count leaves the rule with what FillRuleBaseInfo
                                        // gave it.
                                        if (tRuleDefs.Length == 6 || tRuleDefs.Length == 11)
                                        {
                                            // The threshold is optional. When field 6 yields no
                                            // value, response-time testing is switched off and the
                                            // five limit fields keep their earlier values.
                                            int? iThreshold = tRuleDefs.GetIntValue(6);
                                            if (iThreshold == null)
                                            {
                                                theDnsQuery.test_response_time = false;
                                            }
                                            else
                                            {
                                                theDnsQuery.test_response_time = true;

                                                // The stored limit is the source number times 1000;
                                                // e.g. 3 becomes 3000.
                                                iThreshold = iThreshold * 1000;

                                                // All five limits are cleared first, so exactly one
                                                // of them ends up set, even when an overwritten rule
                                                // had several.
                                                theDnsQuery.acceptable_operation = theDnsQuery.approaching_limit = theDnsQuery.at_limit = theDnsQuery.exceed_limit = theDnsQuery.major_overload = null;

                                                // The limit slot is picked from the rule name by a
                                                // case-sensitive search, and the first match wins.
                                                // E.g. "DNS_Q_MAJOR_OVERLOAD" sets major_overload,
                                                // while "dns_q_at_limit" matches nothing and falls
                                                // through to at_limit.
                                                if (sName.IndexOf("_ACCEPTABLE_OPERATION") >= 0)
                                                {
                                                    theDnsQuery.acceptable_operation = iThreshold;
                                                }
                                                else if (sName.IndexOf("_APPROACHING_LIMIT") >= 0)
                                                {
                                                    theDnsQuery.approaching_limit = iThreshold;
                                                }
                                                else if (sName.IndexOf("_AT_LIMIT") >= 0)
                                                {
                                                    theDnsQuery.at_limit = iThreshold;
                                                }
                                                else if (sName.IndexOf("_EXCEEDING_LIMIT") >= 0)
                                                {
                                                    theDnsQuery.exceed_limit = iThreshold;
                                                }
                                                else if (sName.IndexOf("_MAJOR_OVERLOAD") >= 0)
                                                {
                                                    theDnsQuery.major_overload = iThreshold;
                                                }
                                                else
                                                {
                                                    theDnsQuery.at_limit = iThreshold;
                                                }
                                            }

                                            // Object name and type come from fields 2 and 3. When
                                            // GetIntValue gives null for the type, 0 is stored.
                                            theDnsQuery.object_name = tRuleDefs.GetStringValue(2);
                                            theDnsQuery.object_type = tRuleDefs.GetIntValue(3) ?? 0;

                                            theDnsQuery.save_prd_only = tRuleDefs.GetBoolValue(4) ?? false;
                                            // save_to_apu is only ever switched on here. When
                                            // save_prd_only is false it is not touched, so an
                                            // overwritten rule keeps its stored value.
                                            if (theDnsQuery.save_prd_only)
                                            {
                                                theDnsQuery.save_to_apu = true;
                                            }
                                        }
                                    }
                                }
                                else if (theOldADRuleTypes.Any(m => m == ruleType))
                                {
                                    OmegaSDKRuleActiveDirectoryTable theActiveDirectory = theRule as OmegaSDKRuleActiveDirectoryTable;
                                    string sRuleDef1 = tCache.dictCol2Val.GetStringValue("RULE_DEF_1");
                                    if (!string.IsNullOrEmpty(sRuleDef1))
                                    {
                                        // Uses the same layout and field-count check as the DNS
                                        // branch, with user and password in fields 2 and 3 instead
                                        // of object name and type.
                                        string[] tRuleDefs = Array.ConvertAll(sRuleDef1.Split('\t'), p => p.Trim()).ToArray();
                                        if (tRuleDefs.Length == 6 || tRuleDefs.Length == 11)
                                        {
                                            int? iThreshold = tRuleDefs.GetIntValue(6);
                                            if (iThreshold == null)
                                            {
                                                theActiveDirectory.test_response_time = false;
                                            }
                                            else
                                            {
                                                theActiveDirectory.test_response_time = true;

                                                // Same scaling as the DNS branch; e.g. 2 is stored
                                                // as 2000.
                                                iThreshold = iThreshold * 1000;

                                                theActiveDirectory.acceptable_operation = theActiveDirectory.approaching_limit = theActiveDirectory.at_limit = theActiveDirectory.exceed_limit = theActiveDirectory.major_overload = null;

                                                if (sName.IndexOf("_ACCEPTABLE_OPERATION") >= 0)
                                                {
                                                    theActiveDirectory.acceptable_operation = iThreshold;
                                                }
                                                else if (sName.IndexOf("_APPROACHING_LIMIT") >= 0)
                                                {
                                                    theActiveDirectory.approaching_limit = iThreshold;
                                                }
                                                else if (sName.IndexOf("_AT_LIMIT") >= 0)
                                                {
                                                    theActiveDirectory.at_limit = iThreshold;
                                                }
                                                else if (sName.IndexOf("_EXCEEDING_LIMIT") >= 0)
                                                {
                                                    theActiveDirectory.exceed_limit = iThreshold;
                                                }
                                                else if (sName.IndexOf("_MAJOR_OVERLOAD") >= 0)
                                                {
                                                    theActiveDirectory.major_overload = iThreshold;
                                                }
                                                else
                                                {
                                                    theActiveDirectory.at_limit = iThreshold;
                                                }
                                            }

                                            theActiveDirectory.logon_user = tRuleDefs.GetStringValue(2);
                                            // The password is handled only when a user is present.
                                            // Field 3 is decoded into sTmp, then passed with the
                                            // user and true to EncryptOrDecryptPassword, and the
                                            // result is stored. With no user, the password field
                                            // keeps its earlier value.
                                            if (!string.IsNullOrEmpty(theActiveDirectory.logon_user))
                                            {
                                                string sTmp = string.Empty;
                                                CoreHelper.DecodePassword(tRuleDefs.GetStringValue(3), ref sTmp);
                                                theActiveDirectory.password = DrareVel.Utilities.EncryptOrDecryptPassword(theActiveDirectory.logon_user, sTmp, true);
                                            }

                                            // Same save-flag handling as the DNS branch:
                                            // save_to_apu is set when save_prd_only is true and
                                            // left as it was otherwise.
                                            theActiveDirectory.save_prd_only = tRuleDefs.GetBoolValue(4) ?? false;
                                            if (theActiveDirectory.save_prd_only)
                                            {
                                                theActiveDirectory.save_to_apu = true;
                                            }
                                        }
                                    }
                                }
                                else if (theOldLockedADQueryRuleTypes.Any(m => m == ruleType) ||
                                         theOldCreatedADQueryRuleTypes.Any(m => m == ruleType) ||
                                         theOldUnchangedPasswordADQueryRuleTypes.Any(m => m == ruleType))
                                {
                                    // These three families share one field layout. Here query_type
                                    // is reassigned so that overwritten rules match their type,
                                    // and folderPath gets a fixed text for each family.
                                    OmegaSDKRuleLDAPQueryTable theLdapQuery = theRule as OmegaSDKRuleLDAPQueryTable;
                                    if (theOldLockedADQueryRuleTypes.Any(m => m == ruleType))
                                    {
                                        theLdapQuery.query_type = 1;
                                        theLdapQuery.folderPath = "Locked Users";
                                    }
                                    else if (theOldCreatedADQueryRuleTypes.Any(m => m == ruleType))
                                    {
                                        theLdapQuery.query_type = 5;
                                        theLdapQuery.folderPath = "Disabled Users";
                                    }
                                    else if (theOldUnchangedPasswordADQueryRuleTypes.Any(m => m == ruleType))
                                    {
                                        theLdapQuery.query_type = 6;
                                        theLdapQuery.folderPath = "Group Members";
                                    }

                                    string sRuleDef1 = tCache.dictCol2Val.GetStringValue("RULE_DEF_1");
                                    if (!string.IsNullOrEmpty(sRuleDef1))
                                    {
                                        string[] tRuleDefs = Array.ConvertAll(sRuleDef1.Split('\t'), p => p.Trim()).ToArray();
                                        // The threshold sits at field 12 here and is stored
                                        // unscaled, without the factor 1000 used for DNS and
                                        // directory rules.
                                        int? iThreshold = tRuleDefs.GetIntValue(12);
                                        theLdapQuery.acceptable_operation = theLdapQuery.approaching_limit = theLdapQuery.at_limit = theLdapQuery.exceed_limit = theLdapQuery.major_overload = null;
                                        // With no threshold the rule only saves data
                                        // (save_prd_only true). With a threshold, save_prd_only
                                        // starts false and the name suffix picks the limit, as in
                                        // the branches above.
                                        if (iThreshold == null)
                                        {
                                            theLdapQuery.save_prd_only = true;
                                        }
                                        else
                                        {
                                            theLdapQuery.save_prd_only = false;
                                            if (sName.IndexOf("_ACCEPTABLE_OPERATION") >= 0)
                                            {
                                                theLdapQuery.acceptable_operation = iThreshold;
                                            }
                                            else if (sName.IndexOf("_APPROACHING_LIMIT") >= 0)
                                            {
                                                theLdapQuery.approaching_limit = iThreshold;
                                            }
                                            else if (sName.IndexOf("_AT_LIMIT") >= 0)
                                            {
                                                theLdapQuery.at_limit = iThreshold;
                                            }
                                            else if (sName.IndexOf("_EXCEEDING_LIMIT") >= 0)
                                            {
                                                theLdapQuery.exceed_limit = iThreshold;
                                            }
                                            else if (sName.IndexOf("_MAJOR_OVERLOAD") >= 0)
                                            {
                                                theLdapQuery.major_overload = iThreshold;
                                            }
                                            else
                                            {
                                                theLdapQuery.at_limit = iThreshold;
                                            }
                                        }

                                        // fina is true when either field 3 or field 10 reads true.
                                        // A missing value counts as false.
                                        theLdapQuery.fina = (tRuleDefs.GetBoolValue(3) ?? false) || (tRuleDefs.GetBoolValue(10) ?? false);

                                        // Field 17 can still switch save_prd_only on, but it
                                        // cannot switch it off once a missing threshold has set
                                        // it.
                                        theLdapQuery.save_prd_only = theLdapQuery.save_prd_only || (tRuleDefs.GetBoolValue(17) ?? false);

                                        // When field 4 is true, ignore_past takes field 5, which
                                        // may be null, and past_unit takes field 6 or 0. Otherwise
                                        // both are cleared.
                                        if (tRuleDefs.GetBoolValue(4) == true)
                                        {
                                            theLdapQuery.ignore_past = tRuleDefs.GetIntValue(5);
                                            theLdapQuery.past_unit = tRuleDefs.GetIntValue(6) ?? 0;
                                        }
                                        else
                                        {
                                            theLdapQuery.ignore_past = null;
                                            theLdapQuery.past_unit = 0;
                                        }

                                        // Any value other than 1 at field 8, including none,
                                        // clears container, even when field 7 holds text.
                                        if (tRuleDefs.GetIntValue(8) == 1)  // 1 is single level
                                        {
                                            theLdapQuery.container = tRuleDefs.GetStringValue(7);
                                        }
                                        else    // 0 is subtree
                                        {
                                            theLdapQuery.container = null;
                                        }

                                        // Nested membership defaults to false when field 9 is
                                        // absent. The group name is copied from field 11 as text.
                                        theLdapQuery.include_nested = tRuleDefs.GetBoolValue(9) ?? false;

                                        theLdapQuery.group_name = tRuleDefs.GetStringValue(11);

                                        // The stored compare is the inverse of the source flag: 0
                                        // becomes 1, while 1, any other number or a missing value
                                        // becomes 0.
                                        if (tRuleDefs.GetIntValue(13) == 0)   // 0 is eq, 1 is ne
                                        {
                                            theLdapQuery.compare = 1;
                                        }
                                        else
                                        {
                                            theLdapQuery.compare = 0;
                                        }
                                    }
                                }
                                else if (theOldResourceRuleTypes.Any(m => m == ruleType))
                                {
                                    // Resource types get query_type 2 and their own folderPath.
                                    // Their layout starts with the threshold at field 0.
                                    OmegaSDKRuleLDAPQueryTable theLdapQuery = theRule as OmegaSDKRuleLDAPQueryTable;
                                    theLdapQuery.query_type = 2;
                                    theLdapQuery.folderPath = "Bad Password";

                                    string sRuleDef1 = tCache.dictCol2Val.GetStringValue("RULE_DEF_1");
                                    if (!string.IsNullOrEmpty(sRuleDef1))
                                    {
                                        string[] tRuleDefs = Array.ConvertAll(sRuleDef1.Split('\t'), p => p.Trim()).ToArray();
                                        // The threshold at field 0 is stored unscaled. The rules
                                        // for a missing threshold and for picking the slot from
                                        // the name suffix are the same as in the previous branch.
                                        int? iThreshold = tRuleDefs.GetIntValue(0);
                                        theLdapQuery.acceptable_operation = theLdapQuery.approaching_limit = theLdapQuery.at_limit = theLdapQuery.exceed_limit = theLdapQuery.major_overload = null;
                                        if (iThreshold == null)
                                        {
                                            theLdapQuery.save_prd_only = true;
                                        }
                                        else
                                        {
                                            theLdapQuery.save_prd_only = false;
                                            if (sName.IndexOf("_ACCEPTABLE_OPERATION") >= 0)
                                            {
                                                theLdapQuery.acceptable_operation = iThreshold;
                                            }
                                            else if (sName.IndexOf("_APPROACHING_LIMIT") >= 0)
                                            {
                                                theLdapQuery.approaching_limit = iThreshold;
                                            }
                                            else if (sName.IndexOf("_AT_LIMIT") >= 0)
                                            {
                                                theLdapQuery.at_limit = iThreshold;
                                            }
                                            else if (sName.IndexOf("_EXCEEDING_LIMIT") >= 0)
                                            {
                                                theLdapQuery.exceed_limit = iThreshold;
                                            }
                                            else if (sName.IndexOf("_MAJOR_OVERLOAD") >= 0)
                                            {
                                                theLdapQuery.major_overload = iThreshold;
                                            }
                                            else
                                            {
                                                theLdapQuery.at_limit = iThreshold;
                                            }
                                        }

                                        // param_value_1 takes field 1 and defaults to 0 when
                                        // absent. This branch stores no param_value_2.
                                        theLdapQuery.param_value_1 = tRuleDefs.GetIntValue(1) ?? 0;

                                        // fina is true when field 3, 4 or 11 reads true. Then come
                                        // the ignore-past gate at 5 with values at 6 and 7,
                                        // container text at 8 when field 9 is 1, nested at 10,
                                        // group name at 12 and the inverted compare flag at 13.
                                        theLdapQuery.fina = (tRuleDefs.GetBoolValue(3) ?? false) || (tRuleDefs.GetBoolValue(4) ?? false) || (tRuleDefs.GetBoolValue(11) ?? false);

                                        if (tRuleDefs.GetBoolValue(5) == true)
                                        {
                                            theLdapQuery.ignore_past = tRuleDefs.GetIntValue(6);
                                            theLdapQuery.past_unit = tRuleDefs.GetIntValue(7) ?? 0;
                                        }
                                        else
                                        {
                                            theLdapQuery.ignore_past = null;
                                            theLdapQuery.past_unit = 0;
                                        }

                                        if (tRuleDefs.GetIntValue(9) == 1)  // 1 is single level
                                        {
                                            theLdapQuery.container = tRuleDefs.GetStringValue(8);
                                        }
                                        else    // 0 is subtree
                                        {
                                            theLdapQuery.container = null;
                                        }

                                        theLdapQuery.include_nested = tRuleDefs.GetBoolValue(10) ?? false;

                                        theLdapQuery.group_name = tRuleDefs.GetStringValue(12);

                                        if (tRuleDefs.GetIntValue(13) == 0)   // 0 is eq, 1 is ne
                                        {
                                            theLdapQuery.compare = 1;
                                        }
                                        else
                                        {
                                            theLdapQuery.compare = 0;
                                        }
                                    }
                                }
                                else if (theOldDisabledADQueryRuleTypes.Any(m => m == ruleType) ||
                                         theOldBadPasswordADQueryRuleTypes.Any(m => m == ruleType))
                                {
                                    // Disabled and bad-password types share this layout.
                                    // query_type and folderPath are set per family before the
                                    // definition is read.
                                    OmegaSDKRuleLDAPQueryTable theLdapQuery = theRule as OmegaSDKRuleLDAPQueryTable;
                                    if (theOldDisabledADQueryRuleTypes.Any(m => m == ruleType))
                                    {
                                        theLdapQuery.query_type = 3;
                                        theLdapQuery.folderPath = "Created Users";
                                    }
                                    else if (theOldBadPasswordADQueryRuleTypes.Any(m => m == ruleType))
                                    {
                                        theLdapQuery.query_type = 4;
                                        theLdapQuery.folderPath = "Unchanged Password";
                                    }

                                    string sRuleDef1 = tCache.dictCol2Val.GetStringValue("RULE_DEF_1");
                                    if (!string.IsNullOrEmpty(sRuleDef1))
                                    {
                                        string[] tRuleDefs = Array.ConvertAll(sRuleDef1.Split('\t'), p => p.Trim()).ToArray();
                                        // Again the threshold is at field 0, stored unscaled, and
                                        // the name suffix chooses the limit slot.
                                        int? iThreshold = tRuleDefs.GetIntValue(0);
                                        theLdapQuery.acceptable_operation = theLdapQuery.approaching_limit = theLdapQuery.at_limit = theLdapQuery.exceed_limit = theLdapQuery.major_overload = null;
                                        if (iThreshold == null)
                                        {
                                            theLdapQuery.save_prd_only = true;
                                        }
                                        else
                                        {
                                            theLdapQuery.save_prd_only = false;
                                            if (sName.IndexOf("_ACCEPTABLE_OPERATION") >= 0)
                                            {
                                                theLdapQuery.acceptable_operation = iThreshold;
                                            }
                                            else if (sName.IndexOf("_APPROACHING_LIMIT") >= 0)
                                            {
                                                theLdapQuery.approaching_limit = iThreshold;
                                            }
                                            else if (sName.IndexOf("_AT_LIMIT") >= 0)
                                            {
                                                theLdapQuery.at_limit = iThreshold;
                                            }
                                            else if (sName.IndexOf("_EXCEEDING_LIMIT") >= 0)
                                            {
                                                theLdapQuery.exceed_limit = iThreshold;
                                            }
                                            else if (sName.IndexOf("_MAJOR_OVERLOAD") >= 0)
                                            {
                                                theLdapQuery.major_overload = iThreshold;
                                            }
                                            else
                                            {
                                                theLdapQuery.at_limit = iThreshold;
                                            }
                                        }

                                        // Bad-password types read the two parameters in reverse
                                        // order: field 2 goes to param_value_1 and field 1 to
                                        // param_value_2. No default is applied, so either stays
                                        // null when absent.
                                        if (theOldBadPasswordADQueryRuleTypes.Any(m => m == ruleType))
                                        {
                                            theLdapQuery.param_value_1 = tRuleDefs.GetIntValue(2);
                                            theLdapQuery.param_value_2 = tRuleDefs.GetIntValue(1);
                                        }
                                        else
                                        {
                                            theLdapQuery.param_value_1 = tRuleDefs.GetIntValue(1);
                                            theLdapQuery.param_value_2 = tRuleDefs.GetIntValue(2);
                                        }

                                        // fina is true when field 4, 5 or 12 reads true. The
                                        // remaining fields sit one index further than in the
                                        // resource layout: gate at 6 with values at 7 and 8,
                                        // container at 9 when field 10 is 1, nested at 11, group
                                        // at 13 and the inverted compare flag at 14.
                                        theLdapQuery.fina = (tRuleDefs.GetBoolValue(4) ?? false) || (tRuleDefs.GetBoolValue(5) ?? false) || (tRuleDefs.GetBoolValue(12) ?? false);

                                        if (tRuleDefs.GetBoolValue(6) == true)
                                        {
                                            theLdapQuery.ignore_past = tRuleDefs.GetIntValue(7);
                                            theLdapQuery.past_unit = tRuleDefs.GetIntValue(8) ?? 0;
                                        }
                                        else
                                        {
                                            theLdapQuery.ignore_past = null;
                                            theLdapQuery.past_unit = 0;
                                        }

                                        if (tRuleDefs.GetIntValue(10) == 1)  // 1 is single level
                                        {
                                            theLdapQuery.container = tRuleDefs.GetStringValue(9);
                                        }
                                        else    // 0 is subtree
                                        {
                                            theLdapQuery.container = null;
                                        }

                                        theLdapQuery.include_nested = tRuleDefs.GetBoolValue(11) ?? false;

                                        theLdapQuery.group_name = tRuleDefs.GetStringValue(13);

                                        if (tRuleDefs.GetIntValue(14) == 0)   // 0 is eq, 1 is ne
                                        {
                                            theLdapQuery.compare = 1;
                                        }
                                        else
                                        {
                                            theLdapQuery.compare = 0;
                                        }
                                    }
                                }
                                else if (theOldGroupMembershipADQueryRuleTypes.Any(m => m == ruleType))
                                {
                                    OmegaSDKRuleLDAPQueryTable theLdapQuery = theRule as OmegaSDKRuleLDAPQueryTable;
                                    // Group-membership rules get query_type 255. They are the only
                                    // rules whose RULE_DEF_2 is parsed.
                                    theLdapQuery.query_type = 255;
                                    theLdapQuery.folderPath = "Custom LDAP Query";

                                    string sRuleDef1 = tCache.dictCol2Val.GetStringValue("RULE_DEF_1");
                                    if (!string.IsNullOrEmpty(sRuleDef1))
                                    {
                                        string[] tRuleDefs = Array.ConvertAll(sRuleDef1.Split('\t'), p => p.Trim()).ToArray();
                                        // In this family RULE_DEF_1 carries only the ignore-past,
                                        // container, nested and fina settings: gate at 1 with
                                        // values at 2 and 3, container text at 4 when field 5 is
                                        // 1, nested at 6 and fina at 7. No threshold is read.
                                        if (tRuleDefs.GetBoolValue(1) == true)
                                        {
                                            theLdapQuery.ignore_past = tRuleDefs.GetIntValue(2);
                                            theLdapQuery.past_unit = tRuleDefs.GetIntValue(3) ?? 0;
                                        }
                                        else
                                        {
                                            theLdapQuery.ignore_past = null;
                                            theLdapQuery.past_unit = 0;
                                        }

                                        if (tRuleDefs.GetIntValue(5) == 1)  // 1 is single level
                                        {
                                            theLdapQuery.container = tRuleDefs.GetStringValue(4);
                                        }
                                        else    // 0 is subtree
                                        {
                                            theLdapQuery.container = null;
                                        }

                                        theLdapQuery.include_nested = tRuleDefs.GetBoolValue(6) ?? false;

                                        theLdapQuery.fina = tRuleDefs.GetBoolValue(7) ?? false;
                                    }

                                    string sRuleDef2 = tCache.dictCol2Val.GetStringValue("RULE_DEF_2");
                                    if (!string.IsNullOrEmpty(sRuleDef2))
                                    {
                                        // RULE_DEF_2 holds the filter criteria, split into one
                                        // entry per line.
                                        string[] tCriterias = sRuleDef2.ParseStringByNewLine();
                                        // More than one line is flagged for a manual check,
                                        // because the loop below normally stops after the first
                                        // line it can parse through its comparison.
                                        bHasComplexity = (tCriterias.Length > 1);    // Filter

                                        foreach (string sCriteria in tCriterias)
                                        {
                                            string sEvalulate;
                                            string sExtend;

                                            int iIndex2 = sCriteria.IndexOf("(relative)");   // Relative Path
                                            if (iIndex2 >= 0)
                                            {
                                                // relative sets append_to_ad_path to true and
                                                // absolute sets it to false. The relative marker is
                                                // checked first, so a line with both counts as
                                                // relative.
                                                theLdapQuery.append_to_ad_path = true;
                                                sEvalulate = sCriteria.Substring(0, iIndex2).TrimEnd();
                                                sExtend = sCriteria.Substring(iIndex2 + "(relative)".Length).TrimStart();
                                            }
                                            else
                                            {
                                                iIndex2 = sCriteria.IndexOf("(absolute)");   // Absolute Path
                                                if (iIndex2 < 0)
                                                {
                                                    // A line without either marker is skipped, and no
                                                    // field is changed.
                                                    continue;
                                                }
                                                theLdapQuery.append_to_ad_path = false;
                                                sEvalulate = sCriteria.Substring(0, iIndex2).TrimEnd();
                                                sExtend = sCriteria.Substring(iIndex2 + "(absolute)".Length).TrimStart();
                                            }

                                            string sValue;
                                            ATStringTokens eTokensEvalulate = new ATStringTokens(sEvalulate);
                                            if (eTokensEvalulate.GetNextToken(out sValue))
                                            {
                                                // The first token is compared without regard to
                                                // case. Anything other than all or any skips the
                                                // line, though append_to_ad_path is already set.
                                                if (sValue.ToLower() == "all")
                                                {
                                                    theLdapQuery.match_all_nodes = true;

                                                }
                                                else if (sValue.ToLower() == "any")
                                                {
                                                    theLdapQuery.match_all_nodes = false;
                                                }
                                                else
                                                {
                                                    continue;
                                                }

                                                if (eTokensEvalulate.GetNextToken(out sValue))
                                                {
                                                    // The second token is the attribute name. It must be
                                                    // followed by "of" (checked by IsNextToken with
                                                    // false) and then by the path token.
                                                    theLdapQuery.attr_name_1 = sValue;

                                                    if (eTokensEvalulate.IsNextToken("of", false) && eTokensEvalulate.GetNextToken(out sValue))
                                                    {
                                                        if (sValue.ToUpper().StartsWith("LDAP://"))
                                                        {
                                                            theLdapQuery.ad_type = 1;
                                                            theLdapQuery.ad_path = sValue.Substring("LDAP://".Length);
                                                        }
                                                        else if (sValue.ToUpper().StartsWith("GC://"))
                                                        {
                                                            theLdapQuery.ad_type = 2;
                                                            theLdapQuery.ad_path = sValue.Substring("GC://".Length);
                                                        }
                                                        else
                                                        {
                                                            continue;
                                                        }

                                                        // The optional class part must open the extend text,
                                                        // and its closing bracket is the first ')' found.
                                                        if (sExtend.ToLower().StartsWith("(class="))
                                                        {
                                                            int iIndex3 = sExtend.IndexOf(')');
                                                            if (iIndex3 < 0)
                                                            {
                                                                continue;
                                                            }
                                                            // E.g. for extend "(class=user,name=bob) rest", the
                                                            // slice is "(class=user,name=bob)" and extend
                                                            // becomes "rest". Stripping "(class=" and the final
                                                            // ')' leaves "user,name=bob", so class_name_value
                                                            // becomes "user" and ad_path gains ",cn=bob".
                                                            string sClassName = sExtend.Substring(0, iIndex3 + 1);
                                                            sExtend = sExtend.Substring(iIndex3 + 1).TrimStart();

                                                            sClassName = sClassName.Substring("(class=".Length);
                                                            sClassName = sClassName.Substring(0, sClassName.Length - 1);    // the last ")"

                                                            // Only text after the comma that begins with "name="
                                                            // (in any case) is appended to ad_path as a cn
                                                            // component. Any other text after the comma is
                                                            // dropped.
                                                            iIndex3 = sClassName.IndexOf(',');  // This is not standard but old rule may have: (class=user,(name=a!/user2)) we need to break it as class=user;cn=a!/user2
                                                            if (iIndex3 >= 0)
                                                            {
                                                                theLdapQuery.class_name_value = sClassName.Substring(0, iIndex3).TrimEnd();
                                                                sClassName = sClassName.Substring(iIndex3 + 1);
                                                                if (sClassName.ToLower().StartsWith("name="))
                                                                {
                                                                    sClassName = sClassName.Substring("name=".Length);
                                                                    theLdapQuery.ad_path += string.Format(",cn={0}", sClassName);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                theLdapQuery.class_name_value = sClassName.TrimEnd();
                                                            }
                                                        }

                                                        string sClause2 = string.Empty;
                                                        // Splits at the first " AND " (with spaces,
                                                        // case-sensitive), but only when it is not at the
                                                        // very start. E.g. "x AND y" gives extend "x" and
                                                        // clause2 "y".
                                                        iIndex2 = sExtend.IndexOf(" AND ");
                                                        if (iIndex2 > 0)
                                                        {
                                                            sClause2 = sExtend.Substring(iIndex2 + " AND ".Length);
                                                            sExtend = sExtend.Substring(0, iIndex2);
                                                        }

                                                        ATStringTokens eTokensExtend = new ATStringTokens(sExtend);
                                                        ATTokenCompare eCompare;
                                                        // When no comparison token is found, the loop moves
                                                        // to the next line, with the attribute and path from
                                                        // this line already stored.
                                                        if (eTokensExtend.GetNextToken(out eCompare))
                                                        {
                                                            // LT and LE share code 3, and GT and GE share code
                                                            // 2; the inclusive forms are made strict by
                                                            // adjusting the number below. An unhandled token
                                                            // flags complexity, and its continue, inside a
                                                            // switch within the foreach, moves on to the next
                                                            // criteria line.
                                                            switch (eCompare)
                                                            {
                                                                case ATTokenCompare.TOK_LT:
                                                                    theLdapQuery.compare_1 = 3;
                                                                    break;
                                                                case ATTokenCompare.TOK_LE:
                                                                    theLdapQuery.compare_1 = 3;
                                                                    break;
                                                                case ATTokenCompare.INCLUDE:
                                                                    theLdapQuery.compare_1 = 0;
                                                                    break;
                                                                case ATTokenCompare.TOK_GE:
                                                                    theLdapQuery.compare_1 = 2;
                                                                    break;
                                                                case ATTokenCompare.TOK_GT:
                                                                    theLdapQuery.compare_1 = 2;
                                                                    break;
                                                                case ATTokenCompare.EXCLUDE:
                                                                    theLdapQuery.compare_1 = 1;
                                                                    break;
                                                                case ATTokenCompare.TOK_EQ:
                                                                    theLdapQuery.compare_1 = 8;
                                                                    break;
                                                                case ATTokenCompare.TOK_NE:
                                                                    theLdapQuery.compare_1 = 9;
                                                                    break;
                                                                case ATTokenCompare.CONTAIN:
                                                                    theLdapQuery.compare_1 = 6;
                                                                    break;
                                                                case ATTokenCompare.NOT_CONTAIN:
                                                                    theLdapQuery.compare_1 = 7;
                                                                    break;
                                                                case ATTokenCompare.NOT_EMPTY:
                                                                    theLdapQuery.compare_1 = 12;
                                                                    break;
                                                                case ATTokenCompare.EMPTY:
                                                                    theLdapQuery.compare_1 = 13;
                                                                    break;
                                                                default:
                                                                    bHasComplexity = true;
                                                                    continue;
                                                            }

                                                            if (eTokensExtend.GetNextToken(out sValue))
                                                            {
                                                                // Codes below 6 are the numeric comparisons, and
                                                                // their value is parsed as an int. E.g. a TOK_LE
                                                                // comparison with 10 stores 11 under code 3, and a
                                                                // TOK_GE with 10 stores 9 under code 2. A
                                                                // non-numeric value makes int.Parse throw; the
                                                                // exception is swallowed and attr_1_value_1 keeps
                                                                // its earlier value.
                                                                if (theLdapQuery.compare_1 < 6)
                                                                {
                                                                    try
                                                                    {
                                                                        theLdapQuery.attr_1_value_1 = int.Parse(sValue);
                                                                        if (eCompare == ATTokenCompare.TOK_LE)
                                                                        {
                                                                            theLdapQuery.attr_1_value_1++;
                                                                        }
                                                                        else if (eCompare == ATTokenCompare.TOK_GE)
                                                                        {
                                                                            theLdapQuery.attr_1_value_1--;
                                                                        }
                                                                    }
                                                                    catch { }
                                                                }
                                                                else
                                                                {
                                                                    // Codes 6 and above keep the value as text in
                                                                    // attr_1_value.
                                                                    theLdapQuery.attr_1_value = sValue;
                                                                }

                                                                // An optional third token says how multiple
                                                                // attribute values are combined. Without it,
                                                                // attr_mulval is 0.
                                                                if (!eTokensExtend.GetNextToken(out sValue))
                                                                {
                                                                    theLdapQuery.attr_mulval = 0;
                                                                }
                                                                else
                                                                {
                                                                    // Everything from "ADSIDataType:" onward is cut off
                                                                    // before matching; e.g. "(sum)ADSIDataType:x"
                                                                    // becomes "(sum)" and gives 3. Unrecognised text
                                                                    // also gives 0.
                                                                    iIndex2 = sValue.IndexOf("ADSIDataType:");
                                                                    if (iIndex2 >= 0)
                                                                    {
                                                                        sValue = sValue.Substring(0, iIndex2);
                                                                    }

                                                                    switch (sValue.ToLower())
                                                                    {
                                                                        case "(aver)":
                                                                        case "(average)":
                                                                            theLdapQuery.attr_mulval = 2;
                                                                            break;
                                                                        case "(sum)":
                                                                            theLdapQuery.attr_mulval = 3;
                                                                            break;
                                                                        case "(all)":
                                                                            theLdapQuery.attr_mulval = 0;
                                                                            break;
                                                                        case "(any)":
                                                                            theLdapQuery.attr_mulval = 1;
                                                                            break;
                                                                        default:
                                                                            theLdapQuery.attr_mulval = 0;
                                                                            break;
                                                                    }
                                                                }
                                                            }

                                                            // Evalulate #2
                                                            if (string.IsNullOrEmpty(sClause2))
                                                            {
                                                                // Without an " AND " clause, break leaves the
                                                                // criteria loop, so later lines are not read.
                                                                break;
                                                            }

                                                            // The second clause starts with its attribute name,
                                                            // followed by a comparison and value that use the
                                                            // same mapping and the same ±1 adjustment as the
                                                            // first clause. If either token is missing, the loop
                                                            // goes on to the next line.
                                                            ATStringTokens eTokensClause2 = new ATStringTokens(sClause2);
                                                            if (eTokensClause2.GetNextToken(out sValue))
                                                            {
                                                                theLdapQuery.attr_name_2 = sValue;

                                                                ATTokenCompare eCompare2;
                                                                if (eTokensClause2.GetNextToken(out eCompare2))
                                                                {
                                                                    switch (eCompare2)
                                                                    {
                                                                        case ATTokenCompare.TOK_LT:
                                                                            theLdapQuery.compare_2 = 3;
                                                                            break;
                                                                        case ATTokenCompare.TOK_LE:
                                                                            theLdapQuery.compare_2 = 3;
                                                                            break;
                                                                        case ATTokenCompare.INCLUDE:
                                                                            theLdapQuery.compare_2 = 0;
                                                                            break;
                                                                        case ATTokenCompare.TOK_GE:
                                                                            theLdapQuery.compare_2 = 2;
                                                                            break;
                                                                        case ATTokenCompare.TOK_GT:
                                                                            theLdapQuery.compare_2 = 2;
                                                                            break;
                                                                        case ATTokenCompare.EXCLUDE:
                                                                            theLdapQuery.compare_2 = 1;
                                                                            break;
                                                                        case ATTokenCompare.TOK_EQ:
                                                                            theLdapQuery.compare_2 = 8;
                                                                            break;
                                                                        case ATTokenCompare.TOK_NE:
                                                                            theLdapQuery.compare_2 = 9;
                                                                            break;
                                                                        case ATTokenCompare.CONTAIN:
                                                                            theLdapQuery.compare_2 = 6;
                                                                            break;
                                                                        case ATTokenCompare.NOT_CONTAIN:
                                                                            theLdapQuery.compare_2 = 7;
                                                                            break;
                                                                        case ATTokenCompare.NOT_EMPTY:
                                                                            theLdapQuery.compare_2 = 12;
                                                                            break;
                                                                        case ATTokenCompare.EMPTY:
                                                                            theLdapQuery.compare_2 = 13;
                                                                            break;
                                                                        default:
                                                                            bHasComplexity = true;
                                                                            // An unhandled second comparison flags complexity
                                                                            // and moves to the next line. compare_2 keeps its
                                                                            // earlier value, and attr_name_2 is already set.
                                                                            continue;
                                                                    }

                                                                    // A second clause with no value ends the loop with
                                                                    // compare_2 set and no value stored.
                                                                    if (!eTokensClause2.GetNextToken(out sValue))
                                                                    {
                                                                        break;
                                                                    }

                                                                    if (theLdapQuery.compare_2 < 6)
                                                                    {
                                                                        try
                                                                        {
                                                                            theLdapQuery.attr_2_value_1 = int.Parse(sValue);
                                                                            if (eCompare2 == ATTokenCompare.TOK_LE)
                                                                            {
                                                                                theLdapQuery.attr_2_value_1++;
                                                                            }
                                                                            else if (eCompare2 == ATTokenCompare.TOK_GE)
                                                                            {
                                                                                theLdapQuery.attr_2_value_1--;
                                                                            }
                                                                        }
                                                                        catch { }
                                                                    }
                                                                    else
                                                                    {
                                                                        theLdapQuery.attr_2_value = sValue;
                                                                    }

                                                                    // attr_mulval is one field shared by both clauses. A
                                                                    // mode given here replaces the one from the first
                                                                    // clause, and a missing one resets it to 0.
                                                                    if (!eTokensClause2.GetNextToken(out sValue))
                                                                    {
                                                                        theLdapQuery.attr_mulval = 0;
                                                                        break;
                                                                    }

                                                                    iIndex2 = sValue.IndexOf("ADSIDataType:");
                                                                    if (iIndex2 >= 0)
                                                                    {
                                                                        sValue = sValue.Substring(0, iIndex2);
                                                                    }

                                                                    switch (sValue.ToLower())
                                                                    {
                                                                        case "(aver)":
                                                                        case "(average)":
                                                                            theLdapQuery.attr_mulval = 2;
                                                                            break;
                                                                        case "(sum)":
                                                                            theLdapQuery.attr_mulval = 3;
                                                                            break;
                                                                        case "(all)":
                                                                            theLdapQuery.attr_mulval = 0;
                                                                            break;
                                                                        case "(any)":
                                                                            theLdapQuery.attr_mulval = 1;
                                                                            break;
                                                                        default:
                                                                            theLdapQuery.attr_mulval = 0;
                                                                            break;
                                                                    }
                                                                    // Leaves the criteria loop after a complete second
                                                                    // clause.
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Only parsing failures reach here. theRule has not been added to the
                            // context yet, so a new rule is simply dropped, but an existing rule
                            // may already be partly changed. ResetContext is called before the
                            // next row, which uses the same context.
                            tBku.failed++;

                            // Failed rows are counted in iIndex as well. The continue skips the
                            // increment at the end of the loop, so each row adds at most one.
                            iIndex++;

                            log.ErrorFormat(" *** FAILED *** - {0} ({1})", sName, ex.ExceptionSimpleToString());

                            db.ResetContext();

                            continue;
                        }

                        // The header is initialised with the new/existing flag, and the checksum
                        // is taken after it and after every field assignment above.
                        theRule.record_header.Initialize(bIsNew, null);
                        theRule.record_header.md5_checksum = theRule.calculateCheckSum();

                        if (bIsNew)
                        {
                            // New names are recorded in definedRules under their upper-case form,
                            // also in simulation mode, where nothing is saved.
                            tBku.definedRules[sOrgName.ToUpper()] = sName;

                            // A new rule is added only now, after parsing has succeeded, so a
                            // failed parse leaves no half-filled new rule in the context.
                            db.omegasdkrules.Add(theRule);
                        }

                        if (bHasComplexity)
                        {
                            log.WarnFormat("*** Double check filter logic. Reason: Advanced logic is used in Rule: {0}", sName);
                        }

                        // A mapping entry that links the source uuid and folder paths to the Omega
                        // uuid and folder is recorded before saving, so it stays in the summary
                        // even if SaveChanges fails below.
                        tBku.gso.Add(new ImportBKUGSO()
                        {
                            name = sName,

                            AT_object_uuid = tCache.uuid,
                            AT_object_folderPath = theRule.folderPath,
                            AT_top_folderPath = sTopFolderPath,

                            Omega_object_uuid = theRule.uuid,
                            Omega_folder_uuid = theFolderUuid
                        });

                        try
                        {
                            // Simulation counts what would be added or updated but skips
                            // SaveChanges. New rules still sit in the context's rule set until the
                            // context is disposed.
                            if (bSimulate)
                            {
                                if (bIsNew)
                                {
                                    tBku.added++;

                                    log.InfoFormat("(Simulation) ADDED - {0}", sName);
                                }
                                else
                                {
                                    tBku.updated++;

                                    log.InfoFormat("(Simulation) UPDATED - {0}", sName);
                                }
                            }
                            else
                            {
                                // Each row is committed on its own, so rows saved earlier stay
                                // saved when a later one fails.
                                db.SaveChanges();

                                if (bIsNew)
                                {
                                    tBku.added++;

                                    log.InfoFormat("ADDED - {0}", sName);
                                }
                                else
                                {
                                    tBku.updated++;

                                    log.InfoFormat("UPDATED - {0}", sName);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A save failure counts as failed. The gso entry and, for a new rule,
                            // the definedRules entry added above are kept.
                            tBku.failed++;

                            log.ErrorFormat(" *** FAILED *** - {0} ({1})", sName, ex.ExceptionSimpleToString());

                            db.ResetContext();
                        }

                        // Reached after both successful and failed saves, so iIndex counts every
                        // row that got this far.
                        iIndex++;
                    }
                }

                if (iIndex >= 0)
                {
                    // The wording depends on the count: 0, 1 or more. {0:n0} adds group
                    // separators; e.g. 1234 prints as "1,234" in cultures that use commas.
                    if (iIndex == 0)
                    {
                        log.Info("*** No records are imported");
                    }
                    else if (iIndex == 1)
                    {
                        log.Info("*** One record are imported");
                    }
                    else
                    {
                        log.InfoFormat("*** Total of {0:n0} records are imported", iIndex);
                    }
                }

                // The success result is returned once every row has been read, however many of
                // them failed.
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions outside the per-row handling end the import here, and the method
                // returns false.
                log.ErrorFormat("*** FAILED *** Importing Pelvatra for Active Directory Rules ({0})", ex.ExceptionSimpleToString());
            }
            finally
            {
                // The finally block runs on both outcomes and publishes a new ImportBKUSummary
                // built from tBku, so the host sees partial counts after a failure too.
                _host.bku = new ImportBKUSummary(tBku);
            }

            return false;
        }
    }
}
