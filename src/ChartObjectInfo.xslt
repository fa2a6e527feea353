<?xml version="1.0" encoding="utf-8"?>
<!-- One text line for each chart object found: its acronym and its output string. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="text"/>
  <xsl:template match="/*">
    <xsl:for-each select="//GeoObject">
      <xsl:value-of select="concat(@Acronym, ': ', @OutputString, '&#10;')" disable-output-escaping="yes"/>
    </xsl:for-each>
  </xsl:template>
</xsl:stylesheet>
