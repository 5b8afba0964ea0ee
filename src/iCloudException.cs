/*
 * Declares four iCloud exception types, each with only an empty parameterless constructor, so each
 * carries the default exception message.
 */
using System;

public class iCloudKeyNotFoundException : Exception
{

    public iCloudKeyNotFoundException()
    {

    }

}

public class iCloudNotConnectedException : Exception
{
	
	public iCloudNotConnectedException()
	{
		
	}
	
}

public class iCloudFailedToWriteFileException : Exception
{

    public iCloudFailedToWriteFileException()
    {

    }

}

public class iCloudFailedToSaveKeyException : Exception
{

    public iCloudFailedToSaveKeyException()
    {

    }

}
