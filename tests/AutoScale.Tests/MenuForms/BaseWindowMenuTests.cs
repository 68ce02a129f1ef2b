/*
 * Reads OnMenuClickEvent's IL with Mono.Cecil. Each menu code's string load is found, the branch
 * after its equality test is followed into its case, and the first object created there must be
 * the expected form, followed directly by a call to ShowDialog.
 */
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Xunit;

namespace AutoScale.Tests.MenuForms
{
    /// <summary>
    /// BaseWindow is a WPF window, which does not load under Mono: its menu dispatch is read from AutoScale.exe as built,
    /// each menu code followed to the form its case opens.
    /// </summary>
    public class BaseWindowMenuTests
    {
        [Theory]
        [InlineData("methods.formulation", "AutoScale.Forms.frm_Formula")]
        [InlineData("FormulaGroup.Maint", "AutoScale.Forms.frm_FormulaGroup")]
        [InlineData("IFS.Submenu.DataBackupRestore", "DataBackupRestore.PCDataBackRestore")]
        [InlineData("IFS.Submenu.Initialize", "UserAuthority.FormsStyle2.frm_Init")]
        [InlineData("methods.modifypassword", "UserAuthority.FormsStyle2.frm_UserChangePassword")]
        [InlineData("methods.UserRights", "UserAuthority.FormsStyle2.frm_UserGroup")]
        [InlineData("methods.UserGroupAssignment", "UserAuthority.FormsStyle2.frm_GroupAuthUserWinform")]
        [InlineData("methods.UserInformation", "UserAuthority.FormsStyle2.frm_User")]
        [InlineData("methods.UserGroupMaintenance", "UserAuthority.FormsStyle2.frm_UserGroupMapping")]
        public void MenuItemOpensItsFormFromBaseWindow(string menuNo, string form)
        {
            using (AssemblyDefinition exe = AssemblyDefinition.ReadAssembly(typeof(AutoScale.Forms.frm_Formula).Assembly.Location))
            {
                // Single fails if BaseWindow declares more than one method of this name, overloads
                // included.
                MethodDefinition dispatch = exe.MainModule.GetType("AutoScale.BaseWindow").Methods.Single(m => m.Name == "OnMenuClickEvent");
                // ldstr code; call op_Equality; brtrue case
                Instruction test = dispatch.Body.Instructions.Single(i => i.OpCode == OpCodes.Ldstr && (string)i.Operand == menuNo);
                // Two instructions on is the brtrue, whose operand is the target instruction, the
                // first of the case.
                Instruction opens = (Instruction)test.Next.Next.Operand;
                // Walks forward from the case start to its first newobj, the form's constructor
                // call.
                while (opens.OpCode != OpCodes.Newobj)
                    opens = opens.Next;
                Assert.Equal(form, ((MethodReference)opens.Operand).DeclaringType.FullName);
                // The instruction right after newobj must call ShowDialog, with nothing in
                // between.
                Assert.Equal("ShowDialog", ((MethodReference)opens.Next.Operand).Name);
            }
        }
    }
}
