// A Signal listener that takes no arguments.
public delegate void Callback();
