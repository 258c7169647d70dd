-- The ball grows to twice its size.
myNewState["xscale"] = myState["xscale"] * 2
myNewState["yscale"] = myState["yscale"] * 2
myNewState["zscale"] = myState["zscale"] * 2
