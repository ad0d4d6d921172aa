// The context help topics by help id: none; every help id opens the help at its start.
