/*
 * Maps each supported board variant to the signal labels of its microcontroller I/O pins, grouped
 * into ports of indexed pins. Callers hold a CBoardDefinition and walk it in two levels: ports 0
 * to PortCount()-1, then pins 0 to PinCount(port)-1, fetching each label with PinName(port, pin).
 * Every subclass routes port 0 to its port A table, port 1 to port B and, where present, port 2 to
 * port C. Any other port gets 0 pins and an empty label. The tables are per-instance fields filled
 * by collection initializers and never modified, so a definition holds no other state and can be
 * queried in any order.
 */
using System.Collections.Generic;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// Contract for one board's pin map. PortCount bounds the port index and PinCount bounds the
    /// pin index that PinName accepts.
    /// </summary>
    abstract class CBoardDefinition
    {
        /// <summary>
        /// Number of ports, so valid port indices run from 0 to PortCount()-1.
        /// </summary>
        public abstract int PortCount();
        /// <summary>
        /// Number of pins on the given port. The subclasses return 0 for a port they do not define,
        /// so a loop over that port's pins runs zero times.
        /// </summary>
        public abstract int PinCount(int port);
        /// <summary>
        /// Label of one pin. In the subclasses this is the port letter and pin number, such as PA3,
        /// followed by the signal name. The pin index must stay below PinCount(port).
        /// </summary>
        public abstract string PinName(int port, int pin);
    }



    /// <summary>
    /// Two-port board whose port A table matches AudioClip06 and AudioClip07 entry for entry. Its
    /// port B differs from AudioClip07 only at PB2 and PB3, which here carry the DAI and jack
    /// connection inputs.
    /// </summary>
    class CBoardDefinitionACNEWT01 : CBoardDefinition
    {
        // API
        public override int PortCount()
        {
            // Must agree with the switch cases below: ports 0 and 1 have tables, so the count is
            // 2.
            return (2);
        }

        public override int PinCount(int port)
        {
            // The port index selects the table: 0 is port A (32 pins) and 1 is port B (15 pins).
            switch (port)
            {
                case 0:
                    {
                        return m_PinNamesPortA.Count;
                    }
                case 1:
                    {
                        return m_PinNamesPortB.Count;
                    }
            }

            // Any other port, including a negative one, reports no pins rather than throwing.
            return (0);
        }

        public override string PinName(int port, int pin)
        {
            switch (port)
            {
                case 0:
                    {
                        // No bounds check: the List indexer throws ArgumentOutOfRangeException for
                        // a pin below 0 or at least PinCount(port), for example pin 32 on port A.
                        return (m_PinNamesPortA[pin]);
                    }
                case 1:
                    {
                        return (m_PinNamesPortB[pin]);
                    }
            }

            // An unknown port yields an empty label instead of an exception, unlike an
            // out-of-range pin on a known port.
            return ("");
        }

        /// <summary>
        /// Port A labels in pin order, so the list index is the pin number: index 3 gives "PA3
        /// MCU_I2C_SDA", and Count is 32, covering indices 0 to 31.
        /// </summary>
        List<string> m_PinNamesPortA = new List<string>()
        {
                "PA0 DOUT_LED_1_BLUE",
                "PA1 DOUT_LED_1_GREEN",
                "PA2 DOUT_LED_2_BLUE",
                "PA3 MCU_I2C_SDA",
                "PA4 MCU_I2C_SCL",
                "PA5 BT_UART_RX",
                "PA6 BT_UART_TX",
                "PA7 BT_UART_RTS",
                "PA8 BT_UART_CTS",
                "PA9 DOUT_ASEL",
                "PA10 MCU_DEBUG_TX",
                "PA11 MCU_SPI_CS0",
                "PA12 MCU_SPI_MISO",
                "PA13 MCU_SPI_MOSI",
                "PA14 MCU_SPI_CLK",
                "PA15 DOUT_LED_1_RED",
                "PA16 DOUT_LED_2_RED",
                "PA17 DOUT_LED_2_GREEN",
                "PA18 DIN_BUTTON_VOLUP",
                "PA19 DIN_BUTTON_PHONE",
                "PA20 TP550",
                "PA21 DIN_BUTTON_VOLDOWN",
                "PA22 DOUT_BT_RESET",
                "PA23 DOUT_AURORA_RESET",
                "PA24 DOUT_CP_ENABLE",
                "PA25 DOUT_PMU_CHARGER_HPWR",
                "PA26 DOUT_PMU_USB_SUSPEND",
                "PA27 DOUT_PMU_ONOFF",
                "PA28 DIN_USB_CONNECTED",
                "PA29 DIN_CHARGER_CONNECTED",
                "PA30 MCU_SPI_IRQ0",
                "PA31 DIN_PMU_CHARGER_STATUS"
        };

        /// <summary>
        /// Port B has only 15 entries, PB0 to PB14, so PinCount(1) returns 15 and PinName(1, 15)
        /// throws.
        /// </summary>
        List<string> m_PinNamesPortB = new List<string>()
        {
                "PB0 ADC_USB_ID",
                "PB1 ADC_VBAT_SENSE",
                "PB2 DIN_DAI_CONNECTED",
                "PB3 DIN_JACK_CONNECTED",
                "PB4 JTAG_TDI",
                "PB5 JTAG_TDO",
                "PB6 JTAG_TMS",
                "PB7 JTAG_TCK",
                "PB8 CRYSTAL OUT",
                "PB9 CRYSTAL IN",
                "PB10 USB_DDM",
                "PB11 USB_DDP",
                "PB12 NC",
                "PB13 I2C_CTRL",
                "PB14 DIN_SLIDER"
        };
    }

    /// <summary>
    /// Same two-port layout as the other boards. Its port A differs from ACNEWT01 at PA20
    /// (MCU_SPI_IRQ1) and PA24 (DOUT_RGB_ENABLE). Its port B has FWUPDATE_FLASH_CS and
    /// ACCELEROMETER_INT at PB2 and PB3.
    /// </summary>
    class CBoardDefinitionAudioClip : CBoardDefinition
    {
        // API
        public override int PortCount()
        {
            // 2 matches the port 0 and port 1 cases handled below.
            return (2);
        }

        public override int PinCount(int port)
        {
            switch (port)
            {
                case 0:
                    {
                        return m_PinNamesPortA.Count;
                    }
                case 1:
                    {
                        return m_PinNamesPortB.Count;
                    }
            }

            // Ports other than 0 and 1 count as empty.
            return (0);
        }

        public override string PinName(int port, int pin)
        {
            switch (port)
            {
                case 0:
                    {
                        // Throws ArgumentOutOfRangeException when pin is outside 0 to 31, since no
                        // range check comes before the indexer.
                        return (m_PinNamesPortA[pin]);
                    }
                case 1:
                    {
                        return (m_PinNamesPortB[pin]);
                    }
            }

            // Unknown ports give an empty label rather than an exception.
            return ("");
        }

        /// <summary>
        /// 32 port A labels indexed by pin number. PA20 and PA24 are the entries that set this
        /// board apart from ACNEWT01, AudioClip06 and AudioClip07.
        /// </summary>
        List<string> m_PinNamesPortA = new List<string>()
        {
                "PA0 DOUT_LED_1_BLUE",
                "PA1 DOUT_LED_1_GREEN",
                "PA2 DOUT_LED_2_BLUE",
                "PA3 MCU_I2C_SDA",
                "PA4 MCU_I2C_SCL",
                "PA5 BT_UART_RX",
                "PA6 BT_UART_TX",
                "PA7 BT_UART_RTS",
                "PA8 BT_UART_CTS",
                "PA9 DOUT_ASEL",
                "PA10 MCU_DEBUG_TX",
                "PA11 MCU_SPI_CS0",
                "PA12 MCU_SPI_MISO",
                "PA13 MCU_SPI_MOSI",
                "PA14 MCU_SPI_CLK",
                "PA15 DOUT_LED_1_RED",
                "PA16 DOUT_LED_2_RED",
                "PA17 DOUT_LED_2_GREEN",
                "PA18 DIN_BUTTON_VOLUP",
                "PA19 DIN_BUTTON_PHONE",
                "PA20 MCU_SPI_IRQ1",
                "PA21 DIN_BUTTON_VOLDOWN",
                "PA22 DOUT_BT_RESET",
                "PA23 DOUT_AURORA_RESET",
                "PA24 DOUT_RGB_ENABLE",
                "PA25 DOUT_PMU_CHARGER_HPWR",
                "PA26 DOUT_PMU_USB_SUSPEND",
                "PA27 DOUT_PMU_ONOFF",
                "PA28 DIN_USB_CONNECTED",
                "PA29 DIN_CHARGER_CONNECTED",
                "PA30 MCU_SPI_IRQ0",
                "PA31 DIN_PMU_CHARGER_STATUS"
        };

        /// <summary>
        /// 15 port B labels. Here PB12 is TP_ERASE and PB13 is UNCONNECTED1, where AudioClip04 and
        /// AudioClip06 have NC and PA_CTRL_CSD.
        /// </summary>
        List<string> m_PinNamesPortB = new List<string>()
        {
                "PB0 ADC_USB_ID",
                "PB1 ADC_VBAT_SENSE",
                "PB2 FWUPDATE_FLASH_CS",
                "PB3 ACCELEROMETER_INT",
                "PB4 JTAG_TDI",
                "PB5 JTAG_TDO",
                "PB6 JTAG_TMS",
                "PB7 JTAG_TCK",
                "PB8 CRYSTAL OUT",
                "PB9 CRYSTAL IN",
                "PB10 USB_DDM",
                "PB11 USB_DDP",
                "PB12 TP_ERASE",
                "PB13 UNCONNECTED1",
                "PB14 DIN_SLIDER"
        };
    }

    /// <summary>
    /// Port B is identical to AudioClip06's. Port A differs from AudioClip06 only at PA20 (NC
    /// instead of TP550) and PA24 (DOUT_RGB_ENABLE instead of DOUT_CP_ENABLE).
    /// </summary>
    class CBoardDefinitionAudioClip04 : CBoardDefinition
    {
        // API
        public override int PortCount()
        {
            // Two ports, matching cases 0 and 1 below.
            return (2);
        }

        public override int PinCount(int port)
        {
            switch (port)
            {
                case 0:
                    {
                        return m_PinNamesPortA.Count;
                    }
                case 1:
                    {
                        return m_PinNamesPortB.Count;
                    }
            }

            // A port outside 0 and 1 reports zero pins.
            return (0);
        }

        public override string PinName(int port, int pin)
        {
            switch (port)
            {
                case 0:
                    {
                        // The pin index must be 0 to 31 here, or the indexer throws.
                        return (m_PinNamesPortA[pin]);
                    }
                case 1:
                    {
                        return (m_PinNamesPortB[pin]);
                    }
            }

            // Unknown ports fall through to an empty label.
            return ("");
        }

        /// <summary>
        /// Port A, 32 entries in pin order. PA20 is marked NC on this board.
        /// </summary>
        List<string> m_PinNamesPortA = new List<string>()
        {
            "PA0 DOUT_LED_1_BLUE",
            "PA1 DOUT_LED_1_GREEN",
            "PA2 DOUT_LED_2_BLUE",
            "PA3 MCU_I2C_SDA",
            "PA4 MCU_I2C_SCL",
            "PA5 BT_UART_RX",
            "PA6 BT_UART_TX",
            "PA7 BT_UART_RTS",
            "PA8 BT_UART_CTS",
            "PA9 DOUT_ASEL",
            "PA10 MCU_DEBUG_TX",
            "PA11 MCU_SPI_CS0",
            "PA12 MCU_SPI_MISO",
            "PA13 MCU_SPI_MOSI",
            "PA14 MCU_SPI_CLK",
            "PA15 DOUT_LED_1_RED",
            "PA16 DOUT_LED_2_RED",
            "PA17 DOUT_LED_2_GREEN",
            "PA18 DIN_BUTTON_VOLUP",
            "PA19 DIN_BUTTON_PHONE",
            "PA20 NC",
            "PA21 DIN_BUTTON_VOLDOWN",
            "PA22 DOUT_BT_RESET",
            "PA23 DOUT_AURORA_RESET",
            "PA24 DOUT_RGB_ENABLE",
            "PA25 DOUT_PMU_CHARGER_HPWR",
            "PA26 DOUT_PMU_USB_SUSPEND",
            "PA27 DOUT_PMU_ONOFF",
            "PA28 DIN_USB_CONNECTED",
            "PA29 DIN_CHARGER_CONNECTED",
            "PA30 MCU_SPI_IRQ0",
            "PA31 DIN_PMU_CHARGER_STATUS"
        };

        /// <summary>
        /// Port B, 15 entries PB0 to PB14, with PB13 carrying PA_CTRL_CSD.
        /// </summary>
        List<string> m_PinNamesPortB = new List<string>()
        {
            "PB0 ADC_USB_ID",
            "PB1 ADC_VBAT_SENSE",
            "PB2 FWUPDATE_FLASH_CS",
            "PB3 ACCELEROMETER_INT",
            "PB4 JTAG_TDI",
            "PB5 JTAG_TDO",
            "PB6 JTAG_TMS",
            "PB7 JTAG_TCK",
            "PB8 CRYSTAL OUT",
            "PB9 CRYSTAL IN",
            "PB10 USB_DDM",
            "PB11 USB_DDP",
            "PB12 NC",
            "PB13 PA_CTRL_CSD",
            "PB14 DIN_SLIDER"
        };
    }

    /// <summary>
    /// Port A equals that of ACNEWT01 and AudioClip07, and port B equals that of AudioClip04.
    /// </summary>
    class CBoardDefinitionAudioClip06 : CBoardDefinition
    {
        // API
        public override int PortCount()
        {
            // Two ports, matching cases 0 and 1 below.
            return (2);
        }

        public override int PinCount(int port)
        {
            switch (port)
            {
                case 0:
                    {
                        return m_PinNamesPortA.Count;
                    }
                case 1:
                    {
                        return m_PinNamesPortB.Count;
                    }
            }

            // Ports beyond 1 report zero pins.
            return (0);
        }

        public override string PinName(int port, int pin)
        {
            switch (port)
            {
                case 0:
                    {
                        // An out-of-range pin throws from the List indexer.
                        return (m_PinNamesPortA[pin]);
                    }
                case 1:
                    {
                        return (m_PinNamesPortB[pin]);
                    }
            }

            // Unknown ports give an empty label.
            return ("");
        }

        /// <summary>
        /// Port A, 32 entries indexed by pin number, with TP550 at PA20 and DOUT_CP_ENABLE at PA24.
        /// </summary>
        List<string> m_PinNamesPortA = new List<string>()
        {
                "PA0 DOUT_LED_1_BLUE",
                "PA1 DOUT_LED_1_GREEN",
                "PA2 DOUT_LED_2_BLUE",
                "PA3 MCU_I2C_SDA",
                "PA4 MCU_I2C_SCL",
                "PA5 BT_UART_RX",
                "PA6 BT_UART_TX",
                "PA7 BT_UART_RTS",
                "PA8 BT_UART_CTS",
                "PA9 DOUT_ASEL",
                "PA10 MCU_DEBUG_TX",
                "PA11 MCU_SPI_CS0",
                "PA12 MCU_SPI_MISO",
                "PA13 MCU_SPI_MOSI",
                "PA14 MCU_SPI_CLK",
                "PA15 DOUT_LED_1_RED",
                "PA16 DOUT_LED_2_RED",
                "PA17 DOUT_LED_2_GREEN",
                "PA18 DIN_BUTTON_VOLUP",
                "PA19 DIN_BUTTON_PHONE",
                "PA20 TP550",
                "PA21 DIN_BUTTON_VOLDOWN",
                "PA22 DOUT_BT_RESET",
                "PA23 DOUT_AURORA_RESET",
                "PA24 DOUT_CP_ENABLE",
                "PA25 DOUT_PMU_CHARGER_HPWR",
                "PA26 DOUT_PMU_USB_SUSPEND",
                "PA27 DOUT_PMU_ONOFF",
                "PA28 DIN_USB_CONNECTED",
                "PA29 DIN_CHARGER_CONNECTED",
                "PA30 MCU_SPI_IRQ0",
                "PA31 DIN_PMU_CHARGER_STATUS"
        };

        /// <summary>
        /// Port B, 15 entries, identical to AudioClip04's.
        /// </summary>
        List<string> m_PinNamesPortB = new List<string>()
        {
                "PB0 ADC_USB_ID",
                "PB1 ADC_VBAT_SENSE",
                "PB2 FWUPDATE_FLASH_CS",
                "PB3 ACCELEROMETER_INT",
                "PB4 JTAG_TDI",
                "PB5 JTAG_TDO",
                "PB6 JTAG_TMS",
                "PB7 JTAG_TCK",
                "PB8 CRYSTAL OUT",
                "PB9 CRYSTAL IN",
                "PB10 USB_DDM",
                "PB11 USB_DDP",
                "PB12 NC",
                "PB13 PA_CTRL_CSD",
                "PB14 DIN_SLIDER"
        };
    }

    /// <summary>
    /// Identical to AudioClip06 except at PB13, which is I2C_CTRL here instead of PA_CTRL_CSD.
    /// </summary>
    class CBoardDefinitionAudioClip07 : CBoardDefinition
    {
        // API
        public override int PortCount()
        {
            // Two ports, matching cases 0 and 1 below.
            return (2);
        }

        public override int PinCount(int port)
        {
            switch (port)
            {
                case 0:
                    {
                        return m_PinNamesPortA.Count;
                    }
                case 1:
                    {
                        return m_PinNamesPortB.Count;
                    }
            }

            // Ports beyond 1 report zero pins.
            return (0);
        }

        public override string PinName(int port, int pin)
        {
            switch (port)
            {
                case 0:
                    {
                        // An out-of-range pin throws from the List indexer.
                        return (m_PinNamesPortA[pin]);
                    }
                case 1:
                    {
                        return (m_PinNamesPortB[pin]);
                    }
            }

            // Unknown ports give an empty label.
            return ("");
        }

        /// <summary>
        /// Port A, 32 entries in pin order, the same as AudioClip06.
        /// </summary>
        List<string> m_PinNamesPortA = new List<string>()
        {
                "PA0 DOUT_LED_1_BLUE",
                "PA1 DOUT_LED_1_GREEN",
                "PA2 DOUT_LED_2_BLUE",
                "PA3 MCU_I2C_SDA",
                "PA4 MCU_I2C_SCL",
                "PA5 BT_UART_RX",
                "PA6 BT_UART_TX",
                "PA7 BT_UART_RTS",
                "PA8 BT_UART_CTS",
                "PA9 DOUT_ASEL",
                "PA10 MCU_DEBUG_TX",
                "PA11 MCU_SPI_CS0",
                "PA12 MCU_SPI_MISO",
                "PA13 MCU_SPI_MOSI",
                "PA14 MCU_SPI_CLK",
                "PA15 DOUT_LED_1_RED",
                "PA16 DOUT_LED_2_RED",
                "PA17 DOUT_LED_2_GREEN",
                "PA18 DIN_BUTTON_VOLUP",
                "PA19 DIN_BUTTON_PHONE",
                "PA20 TP550",
                "PA21 DIN_BUTTON_VOLDOWN",
                "PA22 DOUT_BT_RESET",
                "PA23 DOUT_AURORA_RESET",
                "PA24 DOUT_CP_ENABLE",
                "PA25 DOUT_PMU_CHARGER_HPWR",
                "PA26 DOUT_PMU_USB_SUSPEND",
                "PA27 DOUT_PMU_ONOFF",
                "PA28 DIN_USB_CONNECTED",
                "PA29 DIN_CHARGER_CONNECTED",
                "PA30 MCU_SPI_IRQ0",
                "PA31 DIN_PMU_CHARGER_STATUS"
        };

        /// <summary>
        /// PB13 I2C_CTRL is the only entry that differs from AudioClip06's port B.
        /// </summary>
        List<string> m_PinNamesPortB = new List<string>()
        {
                "PB0 ADC_USB_ID",
                "PB1 ADC_VBAT_SENSE",
                "PB2 FWUPDATE_FLASH_CS",
                "PB3 ACCELEROMETER_INT",
                "PB4 JTAG_TDI",
                "PB5 JTAG_TDO",
                "PB6 JTAG_TMS",
                "PB7 JTAG_TCK",
                "PB8 CRYSTAL OUT",
                "PB9 CRYSTAL IN",
                "PB10 USB_DDM",
                "PB11 USB_DDP",
                "PB12 NC",
                "PB13 I2C_CTRL",
                "PB14 DIN_SLIDER"
        };
    }

    /// <summary>
    /// Three-port board. It adds port C, so loops driven by PortCount also visit index 2, and its
    /// signal assignment differs from the other boards throughout.
    /// </summary>
    class CBoardDefinitionNwtEvaluation : CBoardDefinition
    {
        // API
        public override int PortCount()
        {
            // 3 must agree with the three switch cases. Raising it without a new case would report
            // 0 pins for the extra port.
            return (3);
        }

        public override int PinCount(int port)
        {
            switch (port)
            {
                case 0:
                    {
                        return m_PinNamesPortA.Count;
                    }
                case 1:
                    {
                        return m_PinNamesPortB.Count;
                    }
                // Port 2 maps to port C, a table no other board here has.
                case 2:
                    {
                        return m_PinNamesPortC.Count;
                    }
            }

            // Any port outside 0 to 2 reports zero pins.
            return (0);
        }

        public override string PinName(int port, int pin)
        {
            switch (port)
            {
                case 0:
                    {
                        return (m_PinNamesPortA[pin]);
                    }
                case 1:
                    {
                        return (m_PinNamesPortB[pin]);
                    }
                case 2:
                    {
                        // Port C holds 32 entries, so pins 0 to 31 are valid.
                        return (m_PinNamesPortC[pin]);
                    }
            }

            // Unknown ports give an empty label.
            return ("");
        }

        /// <summary>
        /// Port A, 32 entries in pin order; for example, index 15 gives "PA15 I2S_FRAME_TF".
        /// </summary>
        List<string> m_PinNamesPortA = new List<string>()
        {
            "PA0 MCU_IRQ0",
            "PA1 MCU_IRQ1",
            "PA2 DIN_BUTTON_ONOFF",
            "PA3 I2C_SDA",
            "PA4 I2C_SCL",
            "PA5 BT_UART_RX",
            "PA6 BT_UART_TX",
            "PA7 BT_UART_RTS",
            "PA8 BT_UART_CTS",
            "PA9 DEBUG_RX",
            "PA10 DEBUG_TX",
            "PA11 MCU_SPI_CS0",
            "PA12 MCU_SPI_MISO",
            "PA13 MCU_SPI_MOSI",
            "PA14 MCU_SPI_CLK",
            "PA15 I2S_FRAME_TF",
            "PA16 I2S_FRAME_TK",
            "PA17 I2S_SDIN_TD",
            "PA18 I2S_SDOUT_RD",
            "PA19 I2S_CLOCK_RK",
            "PA20 I2S_FRAME_RF",
            "PA21 FLASH_SPI_MISO",
            "PA22 FLASH_SPI_MOSI",
            "PA23 FLASH_SPI_SCK",
            "PA24 FLASH_SPI_CS",
            "PA25 I2C_SELECT",
            "PA26 DIN_BUTTON_SW301",
            "PA27 DIN_BUTTON_SW302",
            "PA28 DIN_BUTTON_SW303",
            "PA29 DIN_BUTTON_SW304",
            "PA30 DIN_BUTTON_SW305",
            "PA31 DIN_BUTTON_SW306"
        };

        /// <summary>
        /// Port B, 15 entries. PB12 is the bare label "PB12" with no signal name, and PB8 and PB9
        /// both carry CRYSTAL. Code that splits a label at the first space must expect a missing
        /// second part.
        /// </summary>
        List<string> m_PinNamesPortB = new List<string>()
        {
            "PB0 DOUT_MAPX_RESET",
            "PB1 DOUT_BT_RESET",
            "PB2 MCU_SPI_CS2",
            "PB3 DOUT_CODEC_RESET",
            "PB4 JTAG_TDI",
            "PB5 JTAG_TDO",
            "PB6 JTAG_TMS",
            "PB7 JTAG_TCK",
            "PB8 CRYSTAL",
            "PB9 CRYSTAL",
            "PB10 USB_DDM",
            "PB11 USB_DDP",
            "PB12",
            "PB13 DOUT_CLK_12MHZ",
            "PB14 MCU_SPI_CS1"
        };

        /// <summary>
        /// Port C, 32 entries PC0 to PC31, so PinCount(2) returns 32.
        /// </summary>
        List<string> m_PinNamesPortC = new List<string>()
        {
            "PC0 DOUT_PMU_USB_SUSPEND",
            "PC1 DOUT_PMU_CHARGER_HPWR",
            "PC2 DIN_PMU_CHARGER_STATUS",
            "PC3 DOUT_PMU_STANDBY_MODE",
            "PC4 DOUT_PMU_ONOFF",
            "PC5 DIN_CODEC_JACK_OUT",
            "PC6 DIN_CODEC_JACK_IN",
            "PC7 DIN_MAPX_JACK_OUT",
            "PC8 DIN_MAPX_JACK_IN",
            "PC9 DIN_CHARGER_CONNECTED",
            "PC10 DIN_USB_CONNECTED",
            "PC11 DIN_MAPX_SPDIF",
            "PC12 ADC_VBAT_SENSE",
            "PC13 MCU_GPIO0",
            "PC14 MCU_GPIO1",
            "PC15 MCU_GPIO2",
            "PC16 MCU_GPIO3",
            "PC17 DOUT_AURORA_RESET",
            "PC18 LED_D300_RED",
            "PC19 LED_D300_GREEN",
            "PC20 DOUT_MCU_BT_GPIO",
            "PC21 DIN_MCU_BT_GPIO",
            "PC22 DOUT_MFI_ONOFF",
            "PC23 LED_D301_YELLOW",
            "PC24 LED_D302_YELLOW",
            "PC25 DOUT_FLASH_WRITE",
            "PC26 LED_D303_YELLOW",
            "PC27 LED_D304_YELLOW",
            "PC28 DIN_BT_JACK_OUT",
            "PC29 LED_D305_YELLOW",
            "PC30 LED_D306_YELLOW",
            "PC31 DIN_BT_JACK_IN"
        };
    }
}
