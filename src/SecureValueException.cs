/*
 * Exception type with only a parameterless constructor and no added data.
 */
using System;

public class SecureValueException : Exception {
	public SecureValueException() {
	}
}
