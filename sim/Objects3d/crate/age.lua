-- Each step the crate grows one step older.
myNewState["age"] = myState["age"] + 1
