namespace TORLANOR.ThermaPalm.BasicPlus {
public class SetupOperatorsForm : System.Windows.Forms.Form { public SetupOperatorsForm(System.Collections.Generic.List<Operators> l, InitialForm f){} }
public class SetupLabelsForm : System.Windows.Forms.Form { public SetupLabelsForm(System.Collections.Generic.List<Labels> l, string u, InitialForm f){} }
}
