-- Each step the ball turns 15 degrees about its vertical axis.
myNewState["yrotation"] = (myState["yrotation"] + 15) % 360
