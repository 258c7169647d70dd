-- Opens the crate.
myNewState["opened"] = "yes"
