// Stand-in for the maker's forms library (iwForms): accessible object of a tree node, with an optional usage instruction.
using System.Windows.Forms;

namespace iwForms
{
    public class AdvTreeNodeAccessibleObject : AccessibleObject
    {
        private readonly string m_name;
        private readonly string m_instruction;

        public AdvTreeNodeAccessibleObject(string name, string instruction)
        {
            m_name = name;
            m_instruction = instruction;
        }

        public static bool InstructionEnabled { get; private set; }

        public static void EnableInstruction(bool enable)
        {
            InstructionEnabled = enable;
        }

        public override string Name
        {
            get { return m_name; }
        }

        public override string Description
        {
            get { return InstructionEnabled ? m_instruction : null; }
        }

        public override AccessibleRole Role
        {
            get { return AccessibleRole.OutlineItem; }
        }
    }
}
