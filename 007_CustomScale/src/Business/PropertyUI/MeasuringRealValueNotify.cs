/*
 * Gathers twenty-four MeasuringScaleRealValueNotify objects, one per numbered slot from NO_01 to
 * NO_24, under a single object that is itself a MeasuringScaleRealValueNotify by inheritance. The
 * constructor fills every slot with a new instance, and each slot property is a plain getter and
 * setter over its own private field. The summaries group the slots as four, four, eight, four and
 * four under different scale descriptions. No change notification is raised for the slot
 * properties, so a view bound through a slot follows the instance it first read.
 */
using CustomScale.Business.BIZ;

namespace CustomScale.Business.PropertyUI
{
    /// <summary>
    /// 称量实时数据通知
    /// </summary>
    public class MeasuringRealValueNotify : MeasuringScaleRealValueNotify
    {
        /// <summary>
        /// These are the backing fields for the slots. They are null until the constructor body
        /// runs, and the inherited members of this object are separate from all of them.
        /// </summary>
        private MeasuringScaleRealValueNotify MI_MeasuringScaleRealValue_NO_01;
        private MeasuringScaleRealValueNotify MI_MeasuringScaleRealValue_NO_02;
        private MeasuringScaleRealValueNotify MI_MeasuringScaleRealValue_NO_03;
        private MeasuringScaleRealValueNotify MI_MeasuringScaleRealValue_NO_04;
        private MeasuringScaleRealValueNotify MI_MeasuringScaleRealValue_NO_05;
        private MeasuringScaleRealValueNotify MI_MeasuringScaleRealValue_NO_06;
        private MeasuringScaleRealValueNotify MI_MeasuringScaleRealValue_NO_07;
        private MeasuringScaleRealValueNotify MI_MeasuringScaleRealValue_NO_08;
        private MeasuringScaleRealValueNotify MI_MeasuringScaleRealValue_NO_09;
        private MeasuringScaleRealValueNotify MI_MeasuringScaleRealValue_NO_10;
        private MeasuringScaleRealValueNotify MI_MeasuringScaleRealValue_NO_11;
        private MeasuringScaleRealValueNotify MI_MeasuringScaleRealValue_NO_12;
        private MeasuringScaleRealValueNotify MI_MeasuringScaleRealValue_NO_13;
        private MeasuringScaleRealValueNotify MI_MeasuringScaleRealValue_NO_14;
        private MeasuringScaleRealValueNotify MI_MeasuringScaleRealValue_NO_15;
        private MeasuringScaleRealValueNotify MI_MeasuringScaleRealValue_NO_16;
        private MeasuringScaleRealValueNotify MI_MeasuringScaleRealValue_NO_17;
        private MeasuringScaleRealValueNotify MI_MeasuringScaleRealValue_NO_18;
        private MeasuringScaleRealValueNotify MI_MeasuringScaleRealValue_NO_19;
        private MeasuringScaleRealValueNotify MI_MeasuringScaleRealValue_NO_20;
        private MeasuringScaleRealValueNotify MI_MeasuringScaleRealValue_NO_21;
        private MeasuringScaleRealValueNotify MI_MeasuringScaleRealValue_NO_22;
        private MeasuringScaleRealValueNotify MI_MeasuringScaleRealValue_NO_23;
        private MeasuringScaleRealValueNotify MI_MeasuringScaleRealValue_NO_24;

        /// <summary>
        /// 构造函数
        /// </summary>
        public MeasuringRealValueNotify()
        {
            // The MeasuringScaleRealValueNotify base constructor runs before this body, so the
            // inherited part is ready first. Each slot then gets its own new instance, shared with
            // no other slot and not with this object.
            this.MeasuringScaleRealValue_NO_01 = new MeasuringScaleRealValueNotify();
            this.MeasuringScaleRealValue_NO_02 = new MeasuringScaleRealValueNotify();
            this.MeasuringScaleRealValue_NO_03 = new MeasuringScaleRealValueNotify();
            this.MeasuringScaleRealValue_NO_04 = new MeasuringScaleRealValueNotify();
            this.MeasuringScaleRealValue_NO_05 = new MeasuringScaleRealValueNotify();
            this.MeasuringScaleRealValue_NO_06 = new MeasuringScaleRealValueNotify();
            this.MeasuringScaleRealValue_NO_07 = new MeasuringScaleRealValueNotify();
            this.MeasuringScaleRealValue_NO_08 = new MeasuringScaleRealValueNotify();

            // Slots 09 to 16 form the only block of eight; their summaries share one scale
            // description.
            this.MeasuringScaleRealValue_NO_09 = new MeasuringScaleRealValueNotify();
            this.MeasuringScaleRealValue_NO_10 = new MeasuringScaleRealValueNotify();
            this.MeasuringScaleRealValue_NO_11 = new MeasuringScaleRealValueNotify();
            this.MeasuringScaleRealValue_NO_12 = new MeasuringScaleRealValueNotify();
            this.MeasuringScaleRealValue_NO_13 = new MeasuringScaleRealValueNotify();
            this.MeasuringScaleRealValue_NO_14 = new MeasuringScaleRealValueNotify();
            this.MeasuringScaleRealValue_NO_15 = new MeasuringScaleRealValueNotify();
            this.MeasuringScaleRealValue_NO_16 = new MeasuringScaleRealValueNotify();

            // Slots 17 to 20 start a group of four under a different description.
            this.MeasuringScaleRealValue_NO_17 = new MeasuringScaleRealValueNotify();
            this.MeasuringScaleRealValue_NO_18 = new MeasuringScaleRealValueNotify();
            this.MeasuringScaleRealValue_NO_19 = new MeasuringScaleRealValueNotify();
            this.MeasuringScaleRealValue_NO_20 = new MeasuringScaleRealValueNotify();

            // Slots 21 to 24 are the last group, and there is no slot 25, so a twenty-fifth scale
            // would need its own field and property.
            this.MeasuringScaleRealValue_NO_21 = new MeasuringScaleRealValueNotify();
            this.MeasuringScaleRealValue_NO_22 = new MeasuringScaleRealValueNotify();
            this.MeasuringScaleRealValue_NO_23 = new MeasuringScaleRealValueNotify();
            this.MeasuringScaleRealValue_NO_24 = new MeasuringScaleRealValueNotify();
        }
        /// <summary>
        /// 灌包秤称量数据通知，The first one
        /// </summary>
        public MeasuringScaleRealValueNotify MeasuringScaleRealValue_NO_01
        {
            // The getter returns the stored reference itself. A caller that changes the returned
            // object changes what every binding on slot 01 shows.
            get
            {
                return MI_MeasuringScaleRealValue_NO_01;
            }
            set
            {
                // Replacing a scale object is not announced. Bindings keep showing the old
                // instance, and updates should go into the existing object instead.
                MI_MeasuringScaleRealValue_NO_01 = value;
            }
        }
        /// <summary>
        /// 灌包秤称量数据通知，The second one
        /// </summary>
        public MeasuringScaleRealValueNotify MeasuringScaleRealValue_NO_02
        {
            // Slot 02 works like slot 01. Its setter accepts null without a check, and after that
            // the getter returns null.
            get
            {
                return MI_MeasuringScaleRealValue_NO_02;
            }
            set
            {
                MI_MeasuringScaleRealValue_NO_02 = value;
            }
        }
        /// <summary>
        /// 灌包秤称量数据通知，The third one
        /// </summary>
        public MeasuringScaleRealValueNotify MeasuringScaleRealValue_NO_03
        {
            get
            {
                return MI_MeasuringScaleRealValue_NO_03;
            }
            // Assigning another slot's instance here would make two slots share one object, so an
            // update to either would show in both.
            set
            {
                MI_MeasuringScaleRealValue_NO_03 = value;
            }
        }

        /// <summary>
        /// 灌包秤称量数据通知，The forth one
        /// </summary>
        public MeasuringScaleRealValueNotify MeasuringScaleRealValue_NO_04
        {
            // There is no indexer or array over the slots. Code that picks a scale by a runtime
            // number must name each property, for example mapping 4 to
            // MeasuringScaleRealValue_NO_04.
            get
            {
                return MI_MeasuringScaleRealValue_NO_04;
            }
            set
            {
                MI_MeasuringScaleRealValue_NO_04 = value;
            }
        }

        /// <summary>
        /// 中料斗秤称量数据通知，The fifth one
        /// </summary>
        public MeasuringScaleRealValueNotify MeasuringScaleRealValue_NO_05
        {
            // Slot 05 starts the second group of four; its summary names a different scale kind
            // than slots 01 to 04.
            get
            {
                return MI_MeasuringScaleRealValue_NO_05;
            }
            set
            {
                MI_MeasuringScaleRealValue_NO_05 = value;
            }
        }

        /// <summary>
        /// 中料斗秤称量数据通知，The sixth one
        /// </summary>
        public MeasuringScaleRealValueNotify MeasuringScaleRealValue_NO_06
        {
            // The numbers in the names are zero-padded to two digits, so slot 6 is NO_06 and slot
            // 16 is NO_16.
            get
            {
                return MI_MeasuringScaleRealValue_NO_06;
            }
            set
            {
                MI_MeasuringScaleRealValue_NO_06 = value;
            }
        }

        /// <summary>
        /// 中料斗秤称量数据通知，The seventh one
        /// </summary>
        public MeasuringScaleRealValueNotify MeasuringScaleRealValue_NO_07
        {
            // Each slot instance is created with the parameterless constructor, so all slots start
            // with the defaults MeasuringScaleRealValueNotify gives.
            get
            {
                return MI_MeasuringScaleRealValue_NO_07;
            }
            set
            {
                MI_MeasuringScaleRealValue_NO_07 = value;
            }
        }

        /// <summary>
        /// 中料斗秤称量数据通知，The eighth one
        /// </summary>
        public MeasuringScaleRealValueNotify MeasuringScaleRealValue_NO_08
        {
            get
            {
                return MI_MeasuringScaleRealValue_NO_08;
            }
            set
            {
                MI_MeasuringScaleRealValue_NO_08 = value;
            }
        }

        /// <summary>
        /// 称量秤称量数据通知，The first
        /// </summary>
        public MeasuringScaleRealValueNotify MeasuringScaleRealValue_NO_09
        {
            // Slot 09 starts the block of eight that runs to 16, so within that block slot 12 is
            // the fourth: 12 - 9 + 1 = 4.
            get
            {
                return MI_MeasuringScaleRealValue_NO_09;
            }
            set
            {
                MI_MeasuringScaleRealValue_NO_09 = value;
            }
        }

        /// <summary>
        /// 称量秤称量数据通知，The second
        /// </summary>
        public MeasuringScaleRealValueNotify MeasuringScaleRealValue_NO_10
        {
            get
            {
                return MI_MeasuringScaleRealValue_NO_10;
            }
            set
            {
                MI_MeasuringScaleRealValue_NO_10 = value;
            }
        }

        /// <summary>
        /// 称量秤称量数据通知，The third
        /// </summary>
        public MeasuringScaleRealValueNotify MeasuringScaleRealValue_NO_11
        {
            // The inherited members of this container are not tied to any slot. Writing a slot's
            // values does not change them, and reading them does not combine the slots.
            get
            {
                return MI_MeasuringScaleRealValue_NO_11;
            }
            set
            {
                MI_MeasuringScaleRealValue_NO_11 = value;
            }
        }

        /// <summary>
        /// 称量秤称量数据通知，The 12 one
        /// </summary>
        public MeasuringScaleRealValueNotify MeasuringScaleRealValue_NO_12
        {
            get
            {
                return MI_MeasuringScaleRealValue_NO_12;
            }
            set
            {
                MI_MeasuringScaleRealValue_NO_12 = value;
            }
        }

        /// <summary>
        /// 称量秤称量数据通知，The 13 
        /// </summary>
        public MeasuringScaleRealValueNotify MeasuringScaleRealValue_NO_13
        {
            // The summaries for slots 09 to 11 count first to third, while those from slot 12 on
            // give the slot number itself. The property name carries the slot number in every
            // case.
            get
            {
                return MI_MeasuringScaleRealValue_NO_13;
            }
            set
            {
                MI_MeasuringScaleRealValue_NO_13 = value;
            }
        }

        /// <summary>
        /// 称量秤称量数据通知，The 14 one
        /// </summary>
        public MeasuringScaleRealValueNotify MeasuringScaleRealValue_NO_14
        {
            get
            {
                return MI_MeasuringScaleRealValue_NO_14;
            }
            set
            {
                MI_MeasuringScaleRealValue_NO_14 = value;
            }
        }

        /// <summary>
        /// 称量秤称量数据通知，The 15 one
        /// </summary>
        public MeasuringScaleRealValueNotify MeasuringScaleRealValue_NO_15
        {
            get
            {
                return MI_MeasuringScaleRealValue_NO_15;
            }
            set
            {
                MI_MeasuringScaleRealValue_NO_15 = value;
            }
        }

        /// <summary>
        /// 称量秤称量数据通知，The 16 one
        /// </summary>
        public MeasuringScaleRealValueNotify MeasuringScaleRealValue_NO_16
        {
            // Slot 16 ends the block of eight; the next summary switches to the description used
            // for slots 17 to 20.
            get
            {
                return MI_MeasuringScaleRealValue_NO_16;
            }
            set
            {
                MI_MeasuringScaleRealValue_NO_16 = value;
            }
        }

        /// <summary>
        /// 小料斗秤称量数据通知，The 17 one
        /// </summary>
        public MeasuringScaleRealValueNotify MeasuringScaleRealValue_NO_17
        {
            // Slot 17 starts a group of four running to 20, the same size as the constructor's
            // third block.
            get
            {
                return MI_MeasuringScaleRealValue_NO_17;
            }
            set
            {
                MI_MeasuringScaleRealValue_NO_17 = value;
            }
        }

        /// <summary>
        /// 小料斗秤称量数据通知，The 18 one
        /// </summary>
        public MeasuringScaleRealValueNotify MeasuringScaleRealValue_NO_18
        {
            get
            {
                return MI_MeasuringScaleRealValue_NO_18;
            }
            set
            {
                MI_MeasuringScaleRealValue_NO_18 = value;
            }
        }

        /// <summary>
        /// 小料斗秤称量数据通知，The 19 one
        /// </summary>
        public MeasuringScaleRealValueNotify MeasuringScaleRealValue_NO_19
        {
            // Like every slot, this getter never creates an instance on demand; a slot set to null
            // stays null.
            get
            {
                return MI_MeasuringScaleRealValue_NO_19;
            }
            set
            {
                MI_MeasuringScaleRealValue_NO_19 = value;
            }
        }

        /// <summary>
        /// 小料斗秤称量数据通知，The 20 one
        /// </summary>
        public MeasuringScaleRealValueNotify MeasuringScaleRealValue_NO_20
        {
            // Slot 20 is the last of the four starting at 17: 20 - 17 + 1 = 4.
            get
            {
                return MI_MeasuringScaleRealValue_NO_20;
            }
            set
            {
                MI_MeasuringScaleRealValue_NO_20 = value;
            }
        }

        /// <summary>
        /// 精料斗秤称量数据通知，The 21 
        /// </summary>
        public MeasuringScaleRealValueNotify MeasuringScaleRealValue_NO_21
        {
            // Slot 21 starts the final group of four, which the summaries describe with yet
            // another scale kind.
            get
            {
                return MI_MeasuringScaleRealValue_NO_21;
            }
            set
            {
                MI_MeasuringScaleRealValue_NO_21 = value;
            }
        }

        /// <summary>
        /// 精料斗秤称量数据通知，The 22 
        /// </summary>
        public MeasuringScaleRealValueNotify MeasuringScaleRealValue_NO_22
        {
            get
            {
                return MI_MeasuringScaleRealValue_NO_22;
            }
            set
            {
                MI_MeasuringScaleRealValue_NO_22 = value;
            }
        }

        /// <summary>
        /// 精料斗秤称量数据通知，The 23 
        /// </summary>
        public MeasuringScaleRealValueNotify MeasuringScaleRealValue_NO_23
        {
            get
            {
                return MI_MeasuringScaleRealValue_NO_23;
            }
            set
            {
                MI_MeasuringScaleRealValue_NO_23 = value;
            }
        }

        /// <summary>
        /// 精料斗秤称量数据通知，The 24 one
        /// </summary>
        public MeasuringScaleRealValueNotify MeasuringScaleRealValue_NO_24
        {
            // Slot 24 is the highest slot. A replacement stored here reaches only code that reads
            // the property afterwards.
            get
            {
                return MI_MeasuringScaleRealValue_NO_24;
            }
            set
            {
                MI_MeasuringScaleRealValue_NO_24 = value;
            }
        }
    }
}
