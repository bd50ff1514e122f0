/*
 * Holds a value together with a one-byte salted checksum, so a change to the field that bypasses
 * the Value setter is noticed on the next read. The setter picks a random salt and XORs it with
 * each ASCII byte of the value's ToString text. The getter recomputes the checksum and, on a
 * mismatch or when HeapManager.SimulateHack is set, schedules ReportHack through CallbackInvoker.
 * ReportHack uses HeapManager to locate the instance. Implicit conversions let T and
 * SecureValue<T> mix, and the equality operators compare ToString texts.
 */
using System;
using UnityEngine;

public class SecureValue<T> {
	protected T _value = default(T);
	
	private byte _hash;
	private byte _salt;
	
	public SecureValue() {
		Value = default(T);
	}

	public SecureValue(T initialValue) {
		Value = initialValue;
	}

	protected static System.Random _rnd = new System.Random ();
	/// <summary>
	/// Shared by all instances of one closed type and guarded by the lock in ComputeHash. Text
	/// longer than 256 characters does not fit, and GetBytes throws.
	/// </summary>
	protected static byte[] _buffer = new byte[256];


	protected int ConvertValueToBytes(T val) {
		// A null value hashes as the text "null", and non-ASCII characters encode as '?'.
		string converted = val == null ? "null" : val.ToString();
		int bytes = System.Text.Encoding.ASCII.GetBytes(converted, 0, converted.Length, _buffer, 0); 
		return bytes;
	}
	
	/// <summary>
	/// Worked example: salt 0x10 and value 5 give text "5", byte 0x35, and hash 0x25.
	/// </summary>
	private byte ComputeHash(T val, byte salt) {
		lock(_buffer) {
			byte res = salt;

			int bytes = ConvertValueToBytes(val);
 			for (int i = 0 ; i < bytes ; i++ ) {
				res = (byte)(res ^ _buffer[i]);
			}

			return res;
		}
	}
	
	public T Value {
		get {
			lock(this) {
				var hashCheck = ComputeHash(_value, _salt);
				// The value is still returned on a mismatch; the report runs later through
				// CallbackInvoker.
				if (_hash != hashCheck || HeapManager.SimulateHack) {
					CallbackInvoker.Instance.InvokeCallback(ReportHack, this);
				}
				return _value;
			}
		}
		set {
			lock(this) {
				// A fresh salt on every set means the same value stored twice usually gets a
				// different hash.
				_salt = (byte)_rnd.Next(256);
				_hash = ComputeHash(value, _salt);
				_value = value;
			}
		}
	}

	/// <summary>
	/// Static in a generic class, so the report body runs at most once per closed type T.
	/// </summary>
	private static bool _hackReported = false;

	private void ReportHack(object obj) {
		if (!_hackReported) {
			// On the first report the registry version is set to a random float in [0, 10) and
			// saved.
			LocalRegistryManager.GetLocalRegistry().version = UnityEngine.Random.Range(0f, 10f);
			LocalRegistryManager.SaveLocalRegistry();

			_hackReported = true;

			string val = "None";
			try {
				val = _value.ToString();
			}
			catch {

			};
			// The report text joins the heap path, the current value, the hash and the salt.
			string report = HeapManager.FindInHeap(this) + " val:" + val + " hash:" + _hash.ToString() + " salt:" + _salt.ToString();

			string b64 = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(report));

		}
	}
	
	public override string ToString() {
		return _value.ToString();
	}
	
	#region Operators

	/// <summary>
	/// Assigning a plain T creates a new instance, e.g. the -1 field initializers in Coupon.
	/// </summary>
	public static implicit operator SecureValue<T>(T value) {
		return new SecureValue<T>(value);
	}
	
	/// <summary>
	/// Every implicit read goes through Value and is therefore checked, so a null SecureValue
	/// throws here.
	/// </summary>
	public static implicit operator T(SecureValue<T> secureVal) {
		return secureVal.Value;
	}
	
	public static bool operator ==(SecureValue<T> a, SecureValue<T> b) {
		if ((object)a == null || (object)b == null) {
			return (object)a == (object)b;
		}
		// Both sides are read through Value and compared as text, e.g. 5 and 5 are equal, and two
		// nulls compare as "null".
		return ((a.Value==null?"null":a.Value.ToString())==(b.Value==null?"null":b.Value.ToString()));
	}

	public static bool operator ==(T a, SecureValue<T> b) {
		return a.ToString() == (b.Value==null?"null":b.Value.ToString());
	}

	public static bool operator ==(SecureValue<T> a, T b) {
		return (a.Value==null?"null":a.Value.ToString()) == b.ToString();
	}

	public static bool operator !=(SecureValue<T> a, SecureValue<T> b) {
		if ((object)a == null || (object)b == null) {
			return (object)a != (object)b;
		}
		return ((a.Value==null?"null":a.Value.ToString())!=(b.Value==null?"null":b.Value.ToString()));
	}
	
	public static bool operator !=(T a, SecureValue<T> b) {
		return a.ToString() != (b.Value==null?"null":b.Value.ToString());
	}
	
	public static bool operator !=(SecureValue<T> a, T b) {
		return (a.Value==null?"null":a.Value.ToString()) != b.ToString();
	}
	
	#endregion
}
