/*
 * Translates the chip service's communication-state, disconnect and persistence enums to and from
 * their version-1 transfer counterparts, bit by bit. Each public extension method builds a local
 * table that pairs a source member with its target member, passes the input and that table to Map,
 * and casts the combined integer back to the target enum. Map ORs together the target value of
 * every key whose bits all appear in the input, so combined flags carry across. Each method then
 * checks whether the result fell on a reserved member and throws InvalidOperationException when
 * the input does not explain it. No state is kept between calls.
 */
using System;
using System.Collections.Generic;

using CS = Syrora.MpHal.ChipService;
using DTO = Syrora.MpHal.ChipService.RemoteAssistance.DTO;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.Converters
{
    /// <summary>
    /// Holds the three pairs of ToDto and FromDto conversions plus the shared bitwise Map helper;
    /// every direction keeps its own table rather than inverting the other one.
    /// </summary>
    internal static class FlagsConverter
    {
        /// <summary>
        /// Converts a possibly combined CommunicationStates value; bits of the input that no key
        /// covers are dropped without error as long as at least one key matched.
        /// </summary>
        public static DTO.CommunicationStatesDTOv1 ToDto( this CS.CommunicationStates dataModel)
        {
            // Rebuilt on each call and owned by it; a new member added to either enum is carried
            // across only once a row for it is added here and in FromDto.
            Dictionary<int, int> mappings = new Dictionary<int, int>
            {
                {(int)CS.CommunicationStates.Unavailable,           (int)DTO.CommunicationStatesDTOv1.Unavailable           },
                {(int)CS.CommunicationStates.Awake,                 (int)DTO.CommunicationStatesDTOv1.Awake                 },
                {(int)CS.CommunicationStates.Active,                (int)DTO.CommunicationStatesDTOv1.Active                },
                {(int)CS.CommunicationStates.StickyLink,            (int)DTO.CommunicationStatesDTOv1.StickyLink            },
                {(int)CS.CommunicationStates.StickyLinkInternal,    (int)DTO.CommunicationStatesDTOv1.StickyLinkInternal    },
                {(int)CS.CommunicationStates.Connectable,           (int)DTO.CommunicationStatesDTOv1.Connectable           },
                {(int)CS.CommunicationStates.TreatmentApp,          (int)DTO.CommunicationStatesDTOv1.TreatmentApp          },
                {(int)CS.CommunicationStates.WakeUpAllowed,         (int)DTO.CommunicationStatesDTOv1.WakeUpAllowed         },
                {(int)CS.CommunicationStates.WakeUpRequested,       (int)DTO.CommunicationStatesDTOv1.WakeUpRequested       },
                {(int)CS.CommunicationStates.Connected,             (int)DTO.CommunicationStatesDTOv1.Connected             },
                {(int)CS.CommunicationStates.ConnectedDown,         (int)DTO.CommunicationStatesDTOv1.ConnectedDown         },
                {(int)CS.CommunicationStates.ConnectedHighPower,    (int)DTO.CommunicationStatesDTOv1.ConnectedHighPower    },
                {(int)CS.CommunicationStates.Disconnected,          (int)DTO.CommunicationStatesDTOv1.Disconnected          },
            };

            // The cast needs no range check: the integer is an OR of values taken from the target
            // enum's own members.
            DTO.CommunicationStatesDTOv1 dto = (DTO.CommunicationStatesDTOv1)Map(mappings, (int)dataModel);

            // A result of Unavailable is read as nothing matched, so it throws unless the input
            // itself was Unavailable; a result that is partial but not Unavailable passes.
            if (dto == DTO.CommunicationStatesDTOv1.Unavailable && dataModel != CS.CommunicationStates.Unavailable)
            {
                throw new InvalidOperationException($"Argument {nameof(dataModel)}, does not have DTO mapping defined. Value: {dataModel}");
            }

            return dto;
        }

        /// <summary>
        /// Mirror of the ToDto above for values arriving in the transfer form; the table lists the
        /// same members with key and value swapped.
        /// </summary>
        public static CS.CommunicationStates FromDto(this DTO.CommunicationStatesDTOv1 dto)
        {
            Dictionary<int, int> mappings = new Dictionary<int, int>
            {
                {(int)DTO.CommunicationStatesDTOv1.Unavailable,           (int)CS.CommunicationStates.Unavailable           },
                {(int)DTO.CommunicationStatesDTOv1.Awake,                 (int)CS.CommunicationStates.Awake                 },
                {(int)DTO.CommunicationStatesDTOv1.Active,                (int)CS.CommunicationStates.Active                },
                {(int)DTO.CommunicationStatesDTOv1.StickyLink,            (int)CS.CommunicationStates.StickyLink            },
                {(int)DTO.CommunicationStatesDTOv1.StickyLinkInternal,    (int)CS.CommunicationStates.StickyLinkInternal    },
                {(int)DTO.CommunicationStatesDTOv1.Connectable,           (int)CS.CommunicationStates.Connectable           },
                {(int)DTO.CommunicationStatesDTOv1.TreatmentApp,          (int)CS.CommunicationStates.TreatmentApp          },
                {(int)DTO.CommunicationStatesDTOv1.WakeUpAllowed,         (int)CS.CommunicationStates.WakeUpAllowed         },
                {(int)DTO.CommunicationStatesDTOv1.WakeUpRequested,       (int)CS.CommunicationStates.WakeUpRequested       },
                {(int)DTO.CommunicationStatesDTOv1.Connected,             (int)CS.CommunicationStates.Connected             },
                {(int)DTO.CommunicationStatesDTOv1.ConnectedDown,         (int)CS.CommunicationStates.ConnectedDown         },
                {(int)DTO.CommunicationStatesDTOv1.ConnectedHighPower,    (int)CS.CommunicationStates.ConnectedHighPower    },
                {(int)DTO.CommunicationStatesDTOv1.Disconnected,          (int)CS.CommunicationStates.Disconnected          },
            };

            // The same bitwise matching applies, so a DTO value holding both Awake and Connected
            // comes back with both model flags set.
            CS.CommunicationStates model = (CS.CommunicationStates)Map(mappings, (int)dto);

            // Throws only when the result is Unavailable but the incoming DTO was not, meaning no
            // key's bits were all present in the input.
            if (model == CS.CommunicationStates.Unavailable && dto != DTO.CommunicationStatesDTOv1.Unavailable)
            {
                throw new InvalidOperationException($"Argument {nameof(dto)}, does not have DTO mapping defined. Value: {dto}");
            }

            return model;
        }

        /// <summary>
        /// Converts DisconnectFlags, so several reasons set together are all kept, as long as each
        /// one has a row in the table.
        /// </summary>
        public static DTO.DisconnectFlagsDTOv1 ToDto(this CS.DisconnectFlags dataModel)
        {
            Dictionary<int, int> mappings = new Dictionary<int, int>
            {
                { (int)CS.DisconnectFlags.NoError,                 (int)DTO.DisconnectFlagsDTOv1.NoError                 },
                { (int)CS.DisconnectFlags.Reset,                   (int)DTO.DisconnectFlagsDTOv1.Reset                   },
                { (int)CS.DisconnectFlags.ClientRequested,         (int)DTO.DisconnectFlagsDTOv1.ClientRequested         },
                { (int)CS.DisconnectFlags.DisconnectNow,           (int)DTO.DisconnectFlagsDTOv1.DisconnectNow           },
                { (int)CS.DisconnectFlags.TransmitNow,             (int)DTO.DisconnectFlagsDTOv1.TransmitNow             },
                { (int)CS.DisconnectFlags.ResetShortGuardTimeout,  (int)DTO.DisconnectFlagsDTOv1.ResetShortGuardTimeout  },
                { (int)CS.DisconnectFlags.ResetLongGuardTimeout,   (int)DTO.DisconnectFlagsDTOv1.ResetLongGuardTimeout   },
                { (int)CS.DisconnectFlags.AclPacketTimeout,        (int)DTO.DisconnectFlagsDTOv1.AclPacketTimeout        },
            };

            DTO.DisconnectFlagsDTOv1 dto = (DTO.DisconnectFlagsDTOv1)Map(mappings, (int)dataModel);

            // NoError plays the role that Unavailable plays for communication states: a NoError
            // result from any input other than NoError means no row matched.
            if (dto == DTO.DisconnectFlagsDTOv1.NoError && dataModel != CS.DisconnectFlags.NoError)
            {
                throw new InvalidOperationException($"Argument {nameof(dataModel)}, does not have DTO mapping defined. Value: {dataModel}");
            }

            return dto;
        }

        /// <summary>
        /// Reverse of the DisconnectFlags conversion, using the same checks with the DTO as input.
        /// </summary>
        public static CS.DisconnectFlags FromDto(this DTO.DisconnectFlagsDTOv1 dto)
        {
            Dictionary<int, int> mappings = new Dictionary<int, int>
            {
                { (int)DTO.DisconnectFlagsDTOv1.NoError,                 (int)CS.DisconnectFlags.NoError                 },
                { (int)DTO.DisconnectFlagsDTOv1.Reset,                   (int)CS.DisconnectFlags.Reset                   },
                { (int)DTO.DisconnectFlagsDTOv1.ClientRequested,         (int)CS.DisconnectFlags.ClientRequested         },
                { (int)DTO.DisconnectFlagsDTOv1.DisconnectNow,           (int)CS.DisconnectFlags.DisconnectNow           },
                { (int)DTO.DisconnectFlagsDTOv1.TransmitNow,             (int)CS.DisconnectFlags.TransmitNow             },
                { (int)DTO.DisconnectFlagsDTOv1.ResetShortGuardTimeout,  (int)CS.DisconnectFlags.ResetShortGuardTimeout  },
                { (int)DTO.DisconnectFlagsDTOv1.ResetLongGuardTimeout,   (int)CS.DisconnectFlags.ResetLongGuardTimeout   },
                { (int)DTO.DisconnectFlagsDTOv1.AclPacketTimeout,        (int)CS.DisconnectFlags.AclPacketTimeout        },
            };

            CS.DisconnectFlags model = (CS.DisconnectFlags)Map(mappings, (int)dto);

            // When the DTO has bits set but none of them match a row, the result comes out as
            // NoError, and that case throws here.
            if (model == CS.DisconnectFlags.NoError && dto != DTO.DisconnectFlagsDTOv1.NoError)
            {
                throw new InvalidOperationException($"Argument {nameof(dto)}, does not have DTO mapping defined. Value: {dto}");
            }

            return model;
        }

        /// <summary>
        /// Converts the persistence options of chip commands; the table has three rows and
        /// NoOptions is not one of them.
        /// </summary>
        public static DTO.PersistenceOptionsDTOv1 ToDto(this CS.ChipCommands.PersistenceOptions dataModel)
        {
            Dictionary<int, int> mappings = new Dictionary<int, int>
            {
                { (int)CS.ChipCommands.PersistenceOptions.IfRequired,      (int)DTO.PersistenceOptionsDTOv1.IfRequired },
                { (int)CS.ChipCommands.PersistenceOptions.Cache,           (int)DTO.PersistenceOptionsDTOv1.Cache      },
                { (int)CS.ChipCommands.PersistenceOptions.Force,           (int)DTO.PersistenceOptionsDTOv1.Force      },
            };

            DTO.PersistenceOptionsDTOv1 dto = (DTO.PersistenceOptionsDTOv1)Map(mappings, (int)dataModel);

            // Unlike the two pairs above, this check has no exemption for the input: any result
            // equal to NoOptions throws, whatever value was passed in.
            if (dto == DTO.PersistenceOptionsDTOv1.NoOptions)
            {
                throw new InvalidOperationException($"Argument {nameof(dataModel)}, does not have DTO mapping defined. Value: {dataModel}");
            }

            return dto;
        }

        /// <summary>
        /// Reverse of the persistence conversion; same three rows and the same unconditional
        /// NoOptions check.
        /// </summary>
        public static CS.ChipCommands.PersistenceOptions FromDto(this DTO.PersistenceOptionsDTOv1 dto)
        {
            Dictionary<int, int> mappings = new Dictionary<int, int>
            {
                { (int)DTO.PersistenceOptionsDTOv1.IfRequired,      (int)CS.ChipCommands.PersistenceOptions.IfRequired },
                { (int)DTO.PersistenceOptionsDTOv1.Cache,           (int)CS.ChipCommands.PersistenceOptions.Cache },
                { (int)DTO.PersistenceOptionsDTOv1.Force,           (int)CS.ChipCommands.PersistenceOptions.Force },
            };

            CS.ChipCommands.PersistenceOptions model = (CS.ChipCommands.PersistenceOptions)Map(mappings, (int)dto);

            // A result equal to NoOptions is rejected here too, so callers must not depend on
            // NoOptions getting through this conversion.
            if (model == CS.ChipCommands.PersistenceOptions.NoOptions)
            {
                throw new InvalidOperationException($"Argument {nameof(dto)}, does not have DTO mapping defined. Value: {dto}");
            }

            return model;
        }

        /// <summary>
        /// Maps from one flag-style enum value to another flag-style enum value using the mappings provided.
        /// </summary>
        /// <param name="mappings">Dictionary containing mappings</param>
        /// <param name="valueToBeMapped">Integer value to be mapped</param>
        /// <returns>The number of the resulting flag based enum value</returns>
        private static int Map(Dictionary<int, int> mappings, int valueToBeMapped)
        {
            // Starts empty so that an input matching no key yields the target enum's zero value,
            // which the callers' reserved-member checks then inspect.
            int outputValue = 0;
            // The order in which rows are visited does not matter, because OR is commutative and
            // the loop only adds bits.
            foreach (var keyValue in mappings)
            {
                // A key matches only when all of its bits are in the input: with keys 0x1 and 0x4,
                // an input of 0x5 matches both, while 0x4 alone misses 0x1. A key of zero would
                // match every input, because x & 0 is always 0.
                if ((valueToBeMapped & keyValue.Key) == keyValue.Key)
                {
                    // Merges this row's target bits into the result, so two matched rows mapping
                    // to 0x2 and 0x8 yield 0x2A only if some other row also added 0x20; otherwise
                    // the result is 0xA.
                    outputValue |= keyValue.Value;
                }
            }

            // The raw integer goes back to the caller, which casts it to the target enum and
            // applies its own check for an unmapped input.
            return outputValue;
        }
    }
}
