namespace JalnoRix.Container { }
